// Server answer of ADD_AND_ACTIVATE_BOOSTER: {boosterName, expiry (seconds), times}.
public class SimpleActBooster
{
	public string boosterName;
	public double expiry;
	public double times;
}
