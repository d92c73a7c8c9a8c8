// Server pot: targetDraw is "yyyy-MM-dd HH:mm:ss.f".
public class PotData
{
	public int type;
	public string name;
	public long potMaxAmount;
	public string targetDraw;
	public double nextDrawCyclePerDays;
}
