/*
 * Sends the same four fields as GetUserInfoEnd (referral, both token-expiry flags and the login
 * token) and handles replies the same way. Code 0 in a 200 succeeds, any other code or a 412
 * retries, and failure or no internet passes true to OnCallFailed.
 */
using UnityEngine;

namespace LanlaTix
{
	public class GetUserInfoPot : NetworkRequest 
	{
		private string _accessToken;
		
		public GetUserInfoPot( REST restType
		                   , string url
		                   , string accessToken
		                   , bool needToken = true
		                    ) : base(restType, url, needToken) {
			
			_accessToken = accessToken;
		}
		
		protected override void Initialize () 
		{
			AddField ("referral", "1"); // return referral
			AddField ("dd", "1"); // 1 to use tokenExpire
			AddField ("ddrinsec", "1"); // 1 to use tokenExpireInSec
			AddField ("token", _accessToken); // Token from login
		}
		
		protected override void ResponseStatus200 ()
		{
			// Code 1 is retried here, whereas GetUserInfo treats it as success.
			switch(_responseCode)
			{
			case 0:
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
