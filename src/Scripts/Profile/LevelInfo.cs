using System;

/// <summary>
/// The player's level: its number and the lifetime-ticket range it spans, each encrypted.
/// </summary>
[Serializable]
public class LevelInfo
{
	public string Number = string.Empty;
	public string StartXp = string.Empty;
	public string EndXp = string.Empty;
}
