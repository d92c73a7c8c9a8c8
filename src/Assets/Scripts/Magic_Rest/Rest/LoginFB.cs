/*
 * Logs in with the current Facebook access token, sending the platform and, if present, a guest
 * id, and handles each server outcome through the base class's status hooks. Only a 200 reply with
 * custom code 0 reaches OnCallSucceed. A 412 with code 1 clears the stored user id and token and
 * passes the case to FacebookManager's token-expiry handling. Other failures open a
 * Facebook-failed popup. Every path except the 412 code 1 case logs a "Facebook User Login Status"
 * Analytics event.
 */
using UnityEngine;
using UnityEngine.Analytics;

namespace LanlaTix
{
		public class LoginFB : NetworkRequest
		{
				private string _guestId;

				public LoginFB (REST restType, string url, string guestId, bool needToken = true) : base (restType, url, needToken)
				{
						_guestId = guestId;
				}

				protected override void Initialize ()
				{
						AddField ("platform", Constants.PLATFORM);
						// The token comes from the Facebook SDK's current access token, so a
						// Facebook login must already exist when fields are built.
						AddField ("fbUserAccessToken", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
						// A null id and an empty id both leave out the gid field.
						if (_guestId != null && _guestId != string.Empty) {
								AddField ("gid", _guestId);
						}
				}

				protected override void ResponseStatus200 ()
				{
						if (_responseCode == 0) {
								Analytics.CustomEvent ("Facebook User Login Status", new System.Collections.Generic.Dictionary<string, object> {
										{ "Status", "Success" }, });
								if (OnCallSucceed != null) {
										OnCallSucceed (_restType, _responseData);
								}
						} else {
								FBFailed ();
						}
				}

				protected override void ResponseStatus412 ()
				{
						if (_responseCode == 1) {
								PlayerPrefs.DeleteKey ("BigTimeUserID");
								PlayerPrefs.DeleteKey ("BigTimeUserAccessToken");
								// No OnCallFailed is raised on this path. Control passes to
								// FacebookManager with false, where SwitchToFacebook passes true.
								FacebookManager.Instance.FBTokenExpiration (false);
						} else {
								FBFailed ();
						}
				}

				protected override void ResponseStatusFailed ()
				{
						FBFailed ();
				}

				protected override void ResponseStatusNoInternet ()
				{
						// Stored credentials are removed before the base no-internet handling
						// runs.
						PlayerPrefs.DeleteKey ("BigTimeUserID");
						PlayerPrefs.DeleteKey ("BigTimeUserAccessToken");
						base.ResponseStatusNoInternet ();
						Analytics.CustomEvent ("Facebook User Login Status", new System.Collections.Generic.Dictionary<string, object> {
										{ "Status", "No Internet" }, });
				}

		void FBFailed ()
		{
			Analytics.CustomEvent ("Facebook User Login Status", new System.Collections.Generic.Dictionary<string, object> {
                                        { "Status", "Failed" }, });
						// OnCallFailed fires only from the popup's callback, after the stored user
						// id and token are deleted.
						ForegroundManager.Instance.OpenPopupSpecial (POPUP.FB_FAILED, Constants.GetSpecialInfo ("facebook_failed"), null, null,
								(data) => {
										PlayerPrefs.DeleteKey ("BigTimeUserID");
										PlayerPrefs.DeleteKey ("BigTimeUserAccessToken");
										if (OnCallFailed != null) {
												OnCallFailed (_restType, false);
										}
								}, null, TextAnchor.UpperCenter);
				}
		}
}
