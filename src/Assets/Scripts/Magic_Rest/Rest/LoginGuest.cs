using UnityEngine;

namespace LanlaTix
{
		/// <summary>
		/// Logs in as a guest, identified by device id and platform.
		/// </summary>
		public class LoginGuest : NetworkRequest
		{
				public LoginGuest (REST restType, string url, bool needToken = true) : base (restType, url, needToken)
				{

				}

				protected override void Initialize ()
				{
						// The device id comes from NetworkCommunication, so the same device maps
						// to the same guest.
						AddField ("deviceId", NetworkCommunication.Instance.GetUniqueIdentifier ());
						AddField ("platform", Constants.PLATFORM);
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
								LoginGuestFailed ();
						}
				}

				//Response Status 412 Precondition Failed (response from the rest server when the request fails)
				protected override void ResponseStatus412 ()
				{
						LoginGuestFailed ();
				}

				//Response Status failed (response from the rest server when the request fails)
				protected override void ResponseStatusFailed ()
				{
						LoginGuestFailed ();
				}

				//When there is no internet and the game can't call the rest service
				protected override void ResponseStatusNoInternet ()
				{
						// No internet is left to the base handler.
						base.ResponseStatusNoInternet ();
				}

				//for request that you need to show special messages. what I use for my project.

				private void LoginGuestFailed ()
				{
						// Every failure shows this popup. Unlike email and Facebook login, stored
						// credentials are not cleared.
						ForegroundManager.Instance.OpenPopupSimple (POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo ("err_request"),
								null, null, 
								(data) => {
										if (OnCallFailed != null) {
												OnCallFailed (_restType, false);
										}
								}, null, TextAnchor.UpperCenter);
				}
		}
}
