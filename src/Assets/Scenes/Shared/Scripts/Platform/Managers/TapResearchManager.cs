/*
 * Connects the game to a survey SDK and keeps the survey rewards as an encrypted pending total in
 * PlayerPrefs until the game claims them. Awake registers the SDK callbacks and configures the SDK
 * only when apiToken is non-empty. OnDidReceiveReward adds each reward to the total under "trpr",
 * CheckReward reads that total, and EmptyPendingReward resets it to an encrypted zero, so callers
 * read and then empty it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapResearchManager : MonoBehaviour
{
	/// <summary>
	/// Static token that gates both SDK setup and SurveysAvailable.
	/// </summary>
	private static string apiToken = string.Empty;

	public bool SurveysAvailable
	{
		get { return (apiToken != string.Empty); }
	}

	private bool _isSurveyAvailable = false;

	private static TapResearchManager _instance;
	public static TapResearchManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(TapResearchManager)) as TapResearchManager;
				if( _instance == null )
				{
					_instance = new GameObject("TapResearchManager").AddComponent<TapResearchManager>();				
				}
			}
			return _instance;
		}
	}

	private void Awake()
	{
		if( apiToken != string.Empty )
		{
			TapResearch.OnDidReceiveReward = new TapResearch.TRRewardDelegate(OnDidReceiveReward);
			TapResearch.OnSurveyModalOpened = new TapResearch.TRSurveyModalDelegate(OnSurveyModalOpened);
			TapResearch.OnSurveyModalDismissed = new TapResearch.TRSurveyModalDelegate(OnSurveyModalDismissed);
			TapResearch.OnSurveyAvailable = new TapResearch.TRSurveyModalDelegate(OnSurveyAvailable);
			TapResearch.OnSurveyNotAvailable = new TapResearch.TRSurveyModalDelegate(OnSurveyNotAvailable);
			TapResearch.Configure(apiToken);
			DontDestroyOnLoad(this.gameObject);
		}
	}
	
	private bool IsSurveyAvailable()
	{
		// Stores the SDK's answer in the same flag that the availability callbacks update.
		_isSurveyAvailable = TapResearch.IsSurveyAvailable();
		return _isSurveyAvailable;
	}
	
	public void ShowSurvey() 
	{
		TapResearch.ShowSurvey();
	}
	
	private void OnDidReceiveReward(int quantity, string transactionIdentifier, string currencyName, int payoutEvent)
	{
		PlatformDebugConsole.Print( "  OnDidReceiveReward quantity " + quantity + " transactionIdentifier + " + transactionIdentifier + " currencyName " + currencyName + " payoutEvent " +  payoutEvent);		

		// Rewards are added only while "uvtr" is 1 and are otherwise dropped; a stored 20 plus a
		// reward of 15 is saved as 35.
		if( PlayerPrefs.GetInt( "uvtr", 0) == 1 )
		{
			int pendingQuantity = TALNETRO.Encryption.DecryptInt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", PlayerPrefs.GetString("trpr", string.Empty));
			string encryptedQuantity = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", pendingQuantity + quantity);
			PlayerPrefs.SetString("trpr", encryptedQuantity);
		}
	}	
	
	private void OnSurveyModalOpened()
	{
	}
	
	private void OnSurveyModalDismissed()
	{
	}

	private void OnSurveyAvailable()
	{
		_isSurveyAvailable = true;
	}

	private void OnSurveyNotAvailable()
	{
		_isSurveyAvailable = false;
	}

	/// <summary>
	/// Returns the pending total, or -1 when "uvtr" is not 1 or the total is 0; a missing key reads
	/// as an encrypted zero.
	/// </summary>
	public long CheckReward()
	{	
		if( PlayerPrefs.GetInt( "uvtr", 0) == 1 )
		{
			string encryptedQuantity = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", 0);
			string storedQuantity = PlayerPrefs.GetString("trpr", encryptedQuantity);
			
			int quantity = TALNETRO.Encryption.DecryptInt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", storedQuantity);
			
			if( quantity != 0 )
			{
				return quantity;
			}			
		}
		return -1;
	}	

	public void EmptyPendingReward()
	{
		string encryptedQuantity = TALNETRO.Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", 0);
		PlayerPrefs.SetString("trpr", encryptedQuantity);
	}
}
