/*
 * Sends a like for a winner, identified by user id and page number, together with the login token.
 * Optional fields are left out when null or empty. Code 0 in a 200 ends the request with no
 * callback, other codes and any 412 retry, and failure or no internet reports OnCallFailed with
 * false.
 */
using UnityEngine;

namespace LanlaTix
{
	public class LikeWinner : NetworkRequest 
	{
		private string _accessToken;
		private string _pageNum;
		private string _winnerUserId;

		public LikeWinner(REST restType
		                  , string url
		                  , string accessToken
		                  , string winnerUserId
		                  , string pageNum
		                  , bool needToken = true
		                   ) : base(restType, url, needToken) {

			_accessToken = accessToken;
			_pageNum = pageNum;
			_winnerUserId = winnerUserId;
		}

		protected override void Initialize () 
		{
			AddField ("token", _accessToken);
			if(!string.IsNullOrEmpty(_pageNum))
			{
				AddField("pageNumber", _pageNum);
			}
			if(!string.IsNullOrEmpty(_winnerUserId))
			{
				AddField("userId", _winnerUserId);
			}
		}

		protected override void ResponseStatus200 ()
		{
			// OnCallSucceed is not raised here, so callers get no success notice.
			if(_responseCode == 0)
			{
				// Success
			}
			else
			{
				RetryCall();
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
				OnCallFailed(_restType, false);
			}
		}
		
		protected override void ResponseStatusNoInternet ()
		{		
			if(OnCallFailed != null)
			{				
				OnCallFailed(_restType, false);
			}
		}
	}
}
