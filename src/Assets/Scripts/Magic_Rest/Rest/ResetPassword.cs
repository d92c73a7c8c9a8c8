using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
		/// <summary>
		/// Asks the server to send a password reset for an email address.
		/// </summary>
		public class ResetPassword : NetworkRequest
		{
				//Every initialization of Field should be called at Initialization

				private string _resetEmail;

				public ResetPassword (REST restType, string url, string resetEmail, bool needToken = true) : base (restType, url, needToken)
				{
						_resetEmail = resetEmail;
				}

				protected override void Initialize ()
				{
						//Enter the rest api field here
						AddField ("email", _resetEmail);
				}

				//When the call comes back with a 200 OK
				protected override void ResponseStatus200 ()
				{
						//	_responseCode serves as a subset custom response code. The response code is placed in rest service.
					
						//For example we give different response code to User name taken (1), Password wrong (2), E-mail taken (3)
					
						//This checks if the response is the first one.
						if (_responseCode == 0) {
								// OnCallSucceed fires only after the success popup is dismissed,
								// not when the response arrives.
								ForegroundManager.Instance.OpenPopupSimple (POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo ("success_reset_pass"),
										null, null, 
										(type) => {
												if (OnCallSucceed != null) {
														OnCallSucceed (_restType, _responseData);
												}
										}, null, TextAnchor.UpperCenter);
						} else {
								FailedRequest ();
						}
				}

				//Response Status 412 Precondition Failed (response from the rest server when the request fails)
				protected override void ResponseStatus412 ()
				{
						// Code 6 shows the err_email_used_by_facebook message. Any other 412 falls
						// through to the can't-find-email message.
						if (_responseCode == 6) {
								ForegroundManager.Instance.OpenPopupSimple (POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo ("err_email_used_by_facebook"),
									null, null, 
									(type) => {
											if (OnCallFailed != null) {
													OnCallFailed (_restType, false);
											}
									}, null, TextAnchor.UpperCenter);
						} else {
								FailedRequest ();
						}
				}

				//Response Status failed (response from the rest server when the request fails)
				protected override void ResponseStatusFailed ()
				{
						FailedRequest ();
				}

				//When there is no internet and the game can't call the rest service
				protected override void ResponseStatusNoInternet ()
				{
						// This request shows its own no-internet popup instead of using the base
						// handler. It reports failure on dismiss.
						ForegroundManager.Instance.OpenPopupSpecial (POPUP.NO_INTERNET, Constants.GetSpecialInfo ("no_internet"), 
								null, null, 
								(type) => {
										if (OnCallFailed != null) {
												OnCallFailed (_restType, false);
										}
								}, null, TextAnchor.UpperCenter);
				}

				//for request that you need to show special messages. what I use for my project.

				private void FailedRequest ()
				{
						// Every other failure, including a transport error, shows the
						// can't-find-email message whatever the cause.
						ForegroundManager.Instance.OpenPopupSimple (POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo ("err_cant_find_email"),
								null, null, 
								(type) => {
										if (OnCallFailed != null) {
												OnCallFailed (_restType, false);
										}
								}, null, TextAnchor.UpperCenter);
				}
		}
}
