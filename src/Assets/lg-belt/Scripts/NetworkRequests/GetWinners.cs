/*
 * Requests a list of winners. Initialize builds the fields from the count, page and user id.
 * Replies are handled as in the other requests: code 0 in a 200 succeeds, other codes and a 412
 * retry, and failure or no internet passes true to OnCallFailed.
 */
using UnityEngine;

namespace LanlaTix
{
	public class GetWinners : NetworkRequest 
	{
		private int _winnerNum;
		private int _talnetroPage;
        private string _userId;

		public GetWinners(REST restType
		                  , string url
		                  , int winnerNum
		                  , int talnetroPage
		                  , string userId
		                  , bool needToken = true
		                   ) : base(restType, url, needToken) {

			_winnerNum = winnerNum;
			_talnetroPage = talnetroPage;
            _userId = userId;
		}

		protected override void Initialize () 
		{
			// A count of 1 adds lastNAll and, when one is given, the user id. Example: count 1,
			// page -1 and an empty id send only lastNAll=1 and lastN=1.
			if(_winnerNum == 1)
			{
                if(_userId != null && _userId != string.Empty)
                {
                    AddField("userId", _userId);
                }

				AddField ("lastNAll", "1");
			}

			AddField ("lastN", _winnerNum.ToString());

			// -1 means no page, so pageN is left out.
			if(_talnetroPage != -1)
			{
				AddField ("pageN", _talnetroPage.ToString());
			}
		}

		protected override void ResponseStatus200 ()
		{
			if(_responseCode == 0)
			{
				// Success
				if(OnCallSucceed != null)
				{				
					OnCallSucceed(_restType, _responseData);
				}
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
