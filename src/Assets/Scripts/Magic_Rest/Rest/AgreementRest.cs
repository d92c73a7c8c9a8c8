using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using SmartLocalization;

namespace LanlaTix
{
		/// <summary>
		/// Sends the terms agreement with the access token, an optional birth date and termsFlag
		/// "1". On success it records the agreement locally and runs the first-time tutorial check.
		/// </summary>
		public class AgreementRest : NetworkRequest
		{
				//We need the access token in order to process every request

				private string _accessToken;
				private string _birthday;

				public AgreementRest (REST restType, string url, string accessToken, string birthday, bool needToken = true) : base (restType, url, needToken)
				{
						//Initialized fields for every rest
						_accessToken = accessToken;
						_birthday = birthday;
				}

				protected override void Initialize ()
				{
						//Enter the rest api field here
						AddField ("token", _accessToken);
						// When _birthday is empty, birthDate is not sent. The same check gates the
						// age analytics event on success.
						if (_birthday != string.Empty) {
								AddField ("birthDate", _birthday);
						}
						AddField ("termsFlag", "1");
				}

				//When the call comes back with a 200 OK
				protected override void ResponseStatus200 ()
				{
						//	_responseCode serves as a subset custom response code. The response code is placed in rest service.
					
						//For example we give different response code to User name taken (1), Password wrong (2), E-mail taken (3)
					
						//This checks if the response is the first one.

						if (_responseCode == 0) {
								// The flag is stored before the tutorial check and success
								// callback run, so the agreement is already saved when they read
								// it.
								PlayerPrefs.SetInt ("BigTimePlayerHasAgreedToTerms", 1);
								Constants.IS_SEND_CACHE_DATA = false;
								if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
										PlatformPanelManager.Instance.CheckFirstTimeTutorial ();
								} else {
										SceneManager.Instance.CheckFirstTimeTutorial ();
								}
								if (_birthday != string.Empty) {
										int age = 0;
										// Only the text before the first '-' is used as the birth
										// year, so the birthday must start with the year.
										// int.Parse throws if that part is not a number.
										string birthYear = _birthday.Split (new char[] { '-' }).First ();
										int currentYear = System.DateTime.Now.Year;
										// Only years are subtracted, so month and day do not
										// change the reported age.
										age = currentYear - int.Parse (birthYear);
										Analytics.CustomEvent ("Verify Age", new System.Collections.Generic.Dictionary<string, object> {
									{ "Age", age }, });
								}
								//We use the once call succeed to to succeed the call
								if (OnCallSucceed != null) {
										OnCallSucceed (_restType, _responseData);
								}
						} else {
								// A nonzero code on a 200 clears the stored user id and token at
								// once, before OnCallFailed fires.
								PlayerPrefs.DeleteKey ("BigTimeUserID");
								PlayerPrefs.DeleteKey ("BigTimeUserAccessToken");
								if (OnCallFailed != null) {
										OnCallFailed (_restType, false);			
								}
						}
				}

				//Response Status 412 Precondition Failed (response from the rest server when the request fails)
				protected override void ResponseStatus412 ()
				{
						// Codes 1 and 2 show the birthday message. Code 4 shows the age-limit
						// popup and returns to the login choice panel. Any other code shows the
						// generic error. Every path clears the stored credentials, but only when
						// the popup is dismissed.
						switch (_responseCode) {
						case 1:
								BirthdayFailed ();
								break;
			
						case 2:
								BirthdayFailed ();
								break;
								case 4:
										string message = LanguageManager.Instance.GetTextValue("TALNETRO.Text.AgeLimit");
										ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, message, "Info", "Ok",
										(a) =>
										{
											PlayerPrefs.DeleteKey ("BigTimeUserID");
											PlayerPrefs.DeleteKey ("BigTimeUserAccessToken");
											PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
											if (OnCallFailed != null) {
													OnCallFailed (_restType, false);			
											}
										}, TextAnchor.UpperCenter);
					
										break;	
						default:
								ForegroundManager.Instance.OpenPopupSimple (POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo ("err_problem"),
										null, null, 
										(a) => {
												PlayerPrefs.DeleteKey ("BigTimeUserID");
												PlayerPrefs.DeleteKey ("BigTimeUserAccessToken");
												if (OnCallFailed != null) {
														OnCallFailed (_restType, false);			
												}
										}, null, TextAnchor.UpperCenter);
								break;
						}
				}

				/// <summary>
				/// A transport failure is handled the same as a rejected birthday.
				/// </summary>
				protected override void ResponseStatusFailed ()
				{
						BirthdayFailed ();
				}

				protected override void ResponseStatusNoInternet ()
				{
						// No internet keeps the stored user id and token.
						base.ResponseStatusNoInternet ();
				}

				private void BirthdayFailed ()
				{
						ForegroundManager.Instance.OpenPopupSimple (POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo ("birthday_failed"),
								null, null,
								(a) => {
										PlayerPrefs.DeleteKey ("BigTimeUserID");
										PlayerPrefs.DeleteKey ("BigTimeUserAccessToken");
										if (OnCallFailed != null) {
												OnCallFailed (_restType, false);									
										}
			
								}, null, TextAnchor.UpperCenter);
				}
		}
}
