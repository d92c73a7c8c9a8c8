using UnityEngine;

namespace LanlaTix
{
		public class GetAssetBundle : NetworkRequest
		{
				public GetAssetBundle (REST restType, string url, bool needToken = true) : base (restType, url, needToken)
				{

				}

				protected override void Initialize ()
				{
						AddField ("productName", "talnetro-games-19");
						AddField ("platform", Constants.PLATFORM);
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
