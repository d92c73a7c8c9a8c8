using UnityEngine;

namespace LanlaTix
{
		public class GetBoosterSumm : NetworkRequest
		{
				private string _accessToken;

				public GetBoosterSumm (REST restType, string url, string accessToken, bool needToken = true) : base (restType, url, needToken)
				{
						_accessToken = accessToken;
				}

				protected override void Initialize ()
				{
						AddField ("token", _accessToken);
				}

				//When the call comes back with a 200 OK
				protected override void ResponseStatus200 ()
				{
						if (_responseCode == 0) {
								if (OnCallSucceed != null) {
										OnCallSucceed (_restType, _responseData);
								}
						} else {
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
								OnCallFailed (_restType, false);
						}
				}

				//When there is no internet and the game can't call the rest service
				protected override void ResponseStatusNoInternet ()
				{
						if (OnCallFailed != null) {
								OnCallFailed (_restType, false);
						}
				}
		}
}
