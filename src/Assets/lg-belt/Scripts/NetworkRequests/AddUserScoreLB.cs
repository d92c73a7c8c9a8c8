/*
 * Posts a game round score to a leaderboard endpoint as a NetworkRequest. The constructor keeps
 * the values, Initialize turns them into form fields including a hashed key and the account type,
 * and the ResponseStatus overrides map the reply to OnCallSucceed, OnCallFailed or RetryCall. A
 * 412 with code 1 first goes through the Facebook token refresh, which receives RetryCall as its
 * callback.
 */
using System;
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class AddUserScoreLB : NetworkRequest 
	{
		private string _accessToken;
		private string _score;
		private string _md5Salt;
		private string _userId;
		private string _gameId;

		public AddUserScoreLB(REST restType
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
			_score = score;
			_md5Salt = md5Salt;
			_gameId = gameId;
			_userId = userId;
		}

		protected override void Initialize () 
		{
			AddField ("token", _accessToken);
			AddField ("score", _score); // The current score of game round
			AddField ("listFlag", "1"); // Always 1 for TALNETRO games
			AddField ("gameName", _gameId); // Game name
			AddField ("productName", "talnetro-games-19"); // Device and app information
			
			// Md5 hash of score + md5Salt + userId + gameId
			string key = MD5Core.GetHashString(_score + _md5Salt + _userId + _gameId).ToLower();
			AddField ("key", key);
			AddField ("method", "1"); // 1 meaning newer version
			
			// A saved guest ID marks the player as a guest (1); no saved ID, or an empty one,
			// sends 2.
			if(PlayerPrefs.GetString("BigTimeGuestID", string.Empty) == string.Empty)
			{
				AddField ("guest", "2"); // Not guest
			}
			else
			{
				AddField ("guest", "1"); // Guest
			}
			
			// Facebook details are sent only when the SDK reports a login and the saved flag is 1.
			// A saved ID equal to the literal text "null" falls back to the same "emailu" value
			// used for email accounts.
			if(Facebook.Unity.FB.IsLoggedIn 
				&& PlayerPrefs.GetInt("BigTimeFacebookUser") == 1)
			{
				// Facebook
				if(PlatformSharedDataManager.Instance.SavedFBUserID != "null")
				{
					AddField("fbid", PlatformSharedDataManager.Instance.SavedFBUserID);
				}
				else
				{
					AddField("fbid", "emailu");
				}
				
				AddField("fbUserAccessToken", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
			}
			else
			{
				// Email
				AddField("fbid", "emailu");
			}
		}
		
		protected override void ResponseStatus200 ()
		{
			// Any non-zero code in a 200 reply is retried rather than reported.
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
