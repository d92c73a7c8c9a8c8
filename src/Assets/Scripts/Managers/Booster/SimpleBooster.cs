// Server answer of GET_ACTIVE_BOOSTER_SIMPLE: {name, expiry (seconds), times}.
public class SimpleBooster
{
	public string name;
	public double expiry;
	public double times;
}
