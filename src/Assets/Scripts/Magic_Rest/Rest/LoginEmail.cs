using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
		public partial class LoginEmail : NetworkRequest
		{
				//Every initialization of Field should be called at Initialization

				private string _password;

				/// <summary>
				/// Logs in with a password. The class is partial, so other members may live
				/// elsewhere.
				/// </summary>
				public LoginEmail (REST restType, string url, string password, bool needToken = true) : base (restType, url, needToken)
				{
						_password = password;
				}

				protected override void Initialize ()
				{
						//Enter the rest api field here
						AddField ("password", _password);
						AddField ("secure", "1");
				}

				//When the call comes back with a 200 OK
				protected override void ResponseStatus200 ()
				{
						//	_responseCode serves as a subset custom response code. The response code is placed in rest service.
					
						//For example we give different response code to User name taken (1), Password wrong (2), E-mail taken (3)
					
						//This checks if the response is the first one.
						if (_responseCode == 0) {
								//We use the once call succeed to to succeed the call
								if (OnCallSucceed != null) {
										OnCallSucceed (_restType, _responseData);
								}
						} else {
								// A nonzero code on a 200 shows the email failure popup. Stored
								// credentials are cleared on dismiss, before failure is reported.
								ForegroundManager.Instance.OpenPopupSpecial (POPUP.EMAIL_FAIL, Constants.GetSpecialInfo ("email_failed"), null, null, 
										(data) => {
												PlayerPrefs.DeleteKey ("BigTimeUserID");
												PlayerPrefs.DeleteKey ("BigTimeUserAccessToken");
												if (OnCallFailed != null) {
														OnCallFailed (_restType, false);
												}
										}, null, TextAnchor.UpperCenter);
								}
				}

				protected override void ResponseStatus412 ()
				{
						LoginEmailFailed ();
				}

				//Response Status failed (response from the rest server when the request fails)
				protected override void ResponseStatusFailed ()
				{
						// Transport failure uses the same popup and clears credentials the same
						// way as a rejected login.
						ForegroundManager.Instance.OpenPopupSpecial (POPUP.EMAIL_FAIL, Constants.GetSpecialInfo ("email_failed"), null, null,
								(data) => {
										PlayerPrefs.DeleteKey ("BigTimeUserID");
										PlayerPrefs.DeleteKey ("BigTimeUserAccessToken");
										if (OnCallFailed != null) {
												OnCallFailed (_restType, false);
										}
								}, null, TextAnchor.UpperCenter);
				}

				//When there is no internet and the game can't call the rest service
				protected override void ResponseStatusNoInternet ()
				{	
						// Stored credentials are cleared before the base no-internet handling, so
						// a later start does not reuse them.
						PlayerPrefs.DeleteKey ("BigTimeUserID");
						PlayerPrefs.DeleteKey ("BigTimeUserAccessToken");
						base.ResponseStatusNoInternet ();
				}
		}
}
