/*
 * Checks the app version with the server and drives the update popups. Every 200 reply first
 * stores an encrypted "0" under the ttup pref; code 0 then succeeds, code 1 offers an optional
 * update, and other codes retry. A 412 with code 2 stores an encrypted forced version string under
 * the same pref and shows a popup whose only action resets all data and opens the store page.
 * Unlike most requests here, a generic failure is retried; only no-internet reports failure.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class CheckVersion : NetworkRequest 
	{
		public CheckVersion( REST restType
		                        , string url
		                        , bool needToken = true
		                        ) : base(restType, url, needToken) { }
		
		protected override void Initialize ()
		{
			AddField("productName", "talnetro-games-19");
			AddField("platform", Constants.PLATFORM);
		}
		
		protected override void ResponseStatus200 ()
		{
			// Written before the code is inspected, so the pref is reset even when the reply leads
			// to a retry.
			string version = Encryption.Encrypt("HASH_KEY_PLACEHOLDER", "VALUE_KEY_PLACEHOLDER", "0");
                    PlayerPrefs.SetString("ttup", version);

			if(_responseCode == 0)
			{
				// Success
				if(OnCallSucceed != null)
				{				
					OnCallSucceed(_restType, _responseData);
				}
			}
			else if(_responseCode == 1)
			{
							
				// New version available
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.VERSION_AVAILABLE
				                                      , Constants.GetSpecialInfo("version_available")
				                                      , null
				                                      , null
				                                      , (string data)=>
				                                      {
					// First popup action: carry on as if the check had succeeded.
					if(OnCallSucceed != null)
					{				
						OnCallSucceed(_restType, _responseData);
					}
				}
				, (string data)=>
				{
                    // Second popup action: reset all data, then open the store page.
                    NetworkCommunication.Instance.ResetAllData(true);
					OpenAppStore.Open("APP_STORE_ID_PLACEHOLDER", "com.winrgames.letsleap");
				});
			}
			else
			{
				RetryCall();
			}
		}
		
		protected override void ResponseStatus412 ()
		{
			if(_responseCode == 2)
			{
				// Forced to update new version
				
				PlatformDebugConsole.Print("ResponseStatus412 Setting to 1.0.2");
				
				// Forced update so premptively setting up new version 
				string version = Encryption.Encrypt("HASH_KEY_PLACEHOLDER", "VALUE_KEY_PLACEHOLDER", "1.0.2");
                        // Stored before the popup opens, so the value is already saved when the
                        // store link is followed.
                        PlayerPrefs.SetString("ttup", version);

				// Need new version        
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.VERSION_NEED
				                                            , Constants.GetSpecialInfo("version_need")
				                                            , null
				                                            , null
				                                            , (string data)=>
				                                            {
										NetworkCommunication.Instance.ResetAllData(true);
					OpenAppStore.Open("APP_STORE_ID_PLACEHOLDER", "com.winrgames.letsleap");
				}
				, null);
			}
			else
			{
				RetryCall();
			}
		}
		
		protected override void ResponseStatusFailed ()
		{						
			RetryCall();
		}
		
		protected override void ResponseStatusNoInternet ()
		{		
			if(OnCallFailed != null)
			{				
				OnCallFailed(_restType, false);
			}
		}
	}
}
