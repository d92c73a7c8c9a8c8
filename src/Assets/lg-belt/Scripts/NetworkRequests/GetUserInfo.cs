/*
 * Fetches the user's info with the login token and flags asking for referral and extra fields. In
 * a 200 reply, codes 0 and 1 both count as success; any other code and any 412 retry, and failure
 * or no internet report OnCallFailed with true.
 */
using UnityEngine;

namespace LanlaTix
{
	public class GetUserInfo : NetworkRequest 
	{
		private string _accessToken;

		public GetUserInfo( REST restType
		                   , string url
		                   , string accessToken
		                   , bool needToken = true
		                    ) : base(restType, url, needToken) {

            _accessToken = accessToken;
		}

		protected override void Initialize () 
		{
			AddField ("dd", "1");
			AddField ("ddrinsec", "1");
			AddField ("token", _accessToken);
			AddField ("referral", "1"); // return referral
			AddField ("version", "2.9.3"); // send version number for spot card
			AddField ("ci", "1"); // send flag for spot card
		}

		protected override void ResponseStatus200 ()
		{
			switch(_responseCode)
			{
			// Code 1 is handled exactly like 0; both hand the response data to OnCallSucceed.
			case 0:
			case 1:
			{
				// Success
				if(OnCallSucceed != null)
				{				
					OnCallSucceed(_restType, _responseData);
				}
				break;
			}
			default:
			{
				RetryCall();
				break;
			}
			}
		}
		
		protected override void ResponseStatus412 ()
		{
			RetryCall();
		}
		
		protected override void ResponseStatusFailed ()
		{
			if(OnCallFailed != null)
			{				
				OnCallFailed(_restType, true);
			}
		}
		
		protected override void ResponseStatusNoInternet ()
		{		
			if(OnCallFailed != null)
			{				
				OnCallFailed(_restType, true);
			}
		}
	}
}
