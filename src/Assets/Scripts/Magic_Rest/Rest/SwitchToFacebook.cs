/*
 * Links the current Facebook login to an account given by email and access token, sending the
 * Facebook user id and token from the SDK. A 200 reply with code 0 forwards the response data to
 * OnCallSucceed. A 412 with code 1 passes the case to FacebookManager's token-expiry handling with
 * true and raises no callback here. Other failures go to FailedRequest. No internet is left to the
 * base class.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
		public class SwitchToFacebook : NetworkRequest
		{
				private string _email;
				private string _accessToken;
				
				public SwitchToFacebook (REST restType, string url, string email, string accessToken, bool needToken = true) : base (restType, url, needToken)
				{
						_email = email;
						_accessToken = accessToken;
				}

				protected override void Initialize ()
				{
						AddField ("email", _email);
						AddField ("token", _accessToken);
						// Both Facebook values are read from the SDK's current token, which must
						// be set before Initialize runs.
						AddField ("facebookId", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
						AddField ("fbUserAccessToken", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
				}
				
				protected override void ResponseStatus200 ()
				{
						if (_responseCode == 0) {
								if (OnCallSucceed != null) {
										OnCallSucceed (_restType, _responseData);
								}
						} else {
								FailedRequest ();	
						}
				}

				protected override void ResponseStatus412 ()
				{
						if (_responseCode == 1) {
								FacebookManager.Instance.FBTokenExpiration (true);			
						}else{
								FailedRequest ();	
						}
				}

				protected override void ResponseStatusFailed ()
				{
						FailedRequest ();
				}

				protected override void ResponseStatusNoInternet ()
				{
						base.ResponseStatusNoInternet ();
				}

				private void FailedRequest(){
					// ResponseStatusFailed also comes here and uses whatever _responseCode holds.
					// Code 7 picks the already-existing dialog and any other code picks the
					// generic problem dialog. In both cases OnCallFailed fires only from the popup
					// callback.
					switch (_responseCode) {
				case 7:
					//email inused
					ForegroundManager.Instance.OpenPopupSimple (POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo ("err_facebook_already_existed"),
							null, null, 
							(data) => {
								if (OnCallFailed != null) {
									OnCallFailed (_restType, false);
								}
							}, null, TextAnchor.UpperCenter);
					break;
				default:
					ForegroundManager.Instance.OpenPopupSimple (POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo ("err_problem"),
							null, null, 
							(data) => {
					if (OnCallFailed != null) {
						OnCallFailed (_restType, false);
					}
						}, null, TextAnchor.UpperCenter);
					break;
			}		
		}
	}

}
