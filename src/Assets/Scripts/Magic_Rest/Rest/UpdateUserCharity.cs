using UnityEngine;

namespace LanlaTix
{
		public class UpdateUserCharity : NetworkRequest
		{
				private string _charityName;
				private string _accessToken;
				private string _charityId;

				public UpdateUserCharity (REST restType, string url, string charityName, string accessToken, string charityId, bool needToken = true) : base (restType, url, needToken)
				{
						_charityName = charityName;
						_accessToken = accessToken;
						_charityId = charityId;
				}

				protected override void Initialize ()
				{
						AddField ("token", _accessToken);
						AddField ("charityName", _charityName);
						AddField ("charityId", _charityId);
				}

				//When the call comes back with a 200 OK
				protected override void ResponseStatus200 ()
				{
						if (_responseCode == 0) {
								PlayerProfile.CharityID = _charityId;
								PlayerPrefs.SetString ("BigTimeCharitySupport", _charityName.ToLower ());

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
