namespace LanlaTix
{
	public class ProductInfo
	{
		public float scoreEventFactor;
		public long time;
		public string talnetroAdIdData;
	}
}
