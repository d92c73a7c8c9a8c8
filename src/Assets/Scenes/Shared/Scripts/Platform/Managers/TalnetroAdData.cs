/*
 * Data for one ad: its id, link, per-platform store ids, priority and name.
 */
namespace LanlaTix
{
	public class TalnetroAdData
	{
		public int adId;
		public string adLink;
		public string iOSID;
		public string androidID;
		public float priority;
		public string name;

		/// <summary>
		/// Leaves every field at its default (null strings, zero numbers), so the object can be
		/// filled field by field.
		/// </summary>
		public TalnetroAdData()
		{
		}

		public TalnetroAdData(int adId, string adLink, string iOSID, string androidID, float priority, string name)
		{
			this.adId = adId;
			this.adLink = adLink;
			this.iOSID = iOSID;
			this.androidID = androidID;
			this.priority = priority;
			this.name = name;
		}
	}
}
