using UnityEngine;

namespace LanlaTix
{
		/// <summary>
		/// Sends no fields. The countdown is read by callers from the response data.
		/// </summary>
		public class GetCountdown : NetworkRequest
		{

				public GetCountdown (REST restType, string url, bool needToken = true) : base (restType, url, needToken)
				{

				}

				protected override void Initialize ()
				{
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
								// A nonzero code or a 412 retries the call.
								RetryCall ();
						}
				}

				//Response Status 412 Precondition Failed (response from the rest server when the request fails)
				protected override void ResponseStatus412 ()
				{
						RetryCall ();
				}

				//Response Status failed (response from the rest server when the request fails)
				protected override void ResponseStatusFailed ()
				{
						if (OnCallFailed != null) {
								// Passes true to OnCallFailed, where most requests here pass
								// false.
								OnCallFailed (_restType, true);
						}
				}

				//When there is no internet and the game can't call the rest service
				protected override void ResponseStatusNoInternet ()
				{
						if (OnCallFailed != null) {
								OnCallFailed (_restType, true);
						}
				}
		}
}
