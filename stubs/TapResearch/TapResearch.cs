// Stand-in for the TapResearch Unity SDK (TapResearch): a survey wall that is available once configured with an API token; the player leaves the survey without finishing it.
public static class TapResearch
{
	public delegate void TRRewardDelegate(int quantity, string transactionIdentifier, string currencyName, int payoutEvent);
	public delegate void TRSurveyModalDelegate();

	public static TRRewardDelegate OnDidReceiveReward;
	public static TRSurveyModalDelegate OnSurveyModalOpened;
	public static TRSurveyModalDelegate OnSurveyModalDismissed;
	public static TRSurveyModalDelegate OnSurveyAvailable;
	public static TRSurveyModalDelegate OnSurveyNotAvailable;

	static string _apiToken = string.Empty;

	public static void Configure(string apiToken)
	{
		_apiToken = apiToken;
		if (IsSurveyAvailable() && OnSurveyAvailable != null)
		{
			OnSurveyAvailable();
		}
	}

	public static bool IsSurveyAvailable()
	{
		return !string.IsNullOrEmpty(_apiToken);
	}

	public static void ShowSurvey()
	{
		if (!IsSurveyAvailable())
		{
			return;
		}
		// Closes at once without reward; the real SDK shows a survey.
		if (OnSurveyModalOpened != null)
		{
			OnSurveyModalOpened();
		}
		if (OnSurveyModalDismissed != null)
		{
			OnSurveyModalDismissed();
		}
	}
}
