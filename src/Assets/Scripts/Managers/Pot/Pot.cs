using System;

/// <summary>
/// One prize pot and its draw period (UTC).
/// </summary>
[Serializable]
public class Pot
{
	public int Type;
	public string PotId;
	public long StartSize;
	public long EndSize;
	public DateTime StartTime;
	public DateTime EndTime;
}
