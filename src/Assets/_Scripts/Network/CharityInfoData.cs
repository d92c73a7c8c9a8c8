namespace LanlaTix
{
	public class CharityInfoData
	{
		public string charityId;
		public string name;
		public string blurb;
		public string logo;
		public string url;
		public long currentCredit;
	}
}
