/*
 * Reads the user's leaderboard score for a game. Initialize sends the token, the game name and the
 * guest flag; code 0 in a 200 succeeds and other codes retry. A 412 with code 1 goes through the
 * Facebook token refresh with RetryCall as its callback, other 412 codes retry, and failure or no
 * internet reports OnCallFailed with false.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class GetUserScoreLB : NetworkRequest 
	{
		private string _accessToken;
		private string _gameId;

		/// <summary>
		/// Takes the same arguments as AddUserScoreLB, but only accessToken and gameId are kept, so
		/// no key field is sent.
		/// </summary>
		public GetUserScoreLB(REST restType
							, string url
							, string accessToken
							, string score
							, string md5Salt
							, string userId
							, string gameId
							, bool needToken = true
		                     ) : base(restType, url, needToken) 
		{
			_accessToken = accessToken;
			_gameId = gameId;
		}

		protected override void Initialize () 
		{
			AddField ("token", _accessToken);
			AddField ("gameName", _gameId); // Game name
			AddField ("productName", "talnetro-games-19"); // Device and app information
			
			// Same rule as AddUserScoreLB: 2 without a saved guest ID, 1 with one.
			if(PlayerPrefs.GetString("BigTimeGuestID", string.Empty) == string.Empty)
			{
				AddField ("guest", "2"); // Not guest
			}
			else
			{
				AddField ("guest", "1"); // Guest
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
			switch(_responseCode)
			{
			case 1:
			{
				// Unauthorised
				FacebookManager.Instance.FBTokenExpirationLeader(RetryCall);
				break;
			}
			default:
			{
				RetryCall();
				break;
			}
			}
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
