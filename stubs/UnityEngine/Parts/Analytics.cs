// Stand-in for UnityEngine.Analytics (Unity Analytics): nothing leaves the machine; every call is accepted and answers Ok.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0
	}

	public enum Gender
	{
		Female = 1,
		Unknown = 2
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserGender(Gender gender)
		{
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserBirthYear(int birthYear)
		{
			return AnalyticsResult.Ok;
		}
	}
}
