using UnityEngine;

namespace LanlaTix
{
		public class GetDailyBonus : NetworkRequest
		{
				//We need the access token in order to process every request
	
				private string _accessToken;

				/// <summary>
				/// Fetches the daily bonus for the access token.
				/// </summary>
				public GetDailyBonus (REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, needToken)
				{
						//Initialized fields for every rest
						_accessToken = accessToken;
				}

				protected override void Initialize ()
				{
						//Enter the rest api field here
						AddField ("token", _accessToken);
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
								FailedRequest ();	
						}
				}

				//Response Status 412 Precondition Failed (response from the rest server when the request fails)
				protected override void ResponseStatus412 ()
				{
						//Check response code to produce something	

						if (_responseCode == 2) {
								//We use the once call succeed to to succeed the call
								if (OnCallSucceed != null) {
										// A 412 with code 2 counts as success and passes the
										// literal "DAILY_USED" instead of the response. Callers
										// must check for that string before parsing.
										OnCallSucceed (_restType, "DAILY_USED");
								}
						} else {
								// Any other 412 code shows the generic error popup.
								FailedRequest ();	
						}
				}

				protected override void ResponseStatusFailed ()
				{
						FailedRequest ();
				}

				protected override void ResponseStatusNoInternet ()
				{
						// No internet is left to the base handler, with no popup here.
						base.ResponseStatusNoInternet ();
				}

				//for request that you need to show special messages. what I use for my project.
	
				private void FailedRequest ()
				{
						// OnCallFailed fires only after the popup is dismissed.
						ForegroundManager.Instance.OpenPopupSimple (POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo ("err_problem"),
								null, null, 
								(type) => {
										if (OnCallFailed != null) {
												OnCallFailed (_restType, false);
										}
								}, null, TextAnchor.UpperCenter);
				}
		}
}
