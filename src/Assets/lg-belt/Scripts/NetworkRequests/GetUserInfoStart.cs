/*
 * Fetches the user's info at start with version, platform and token-expiry flags, and carries a
 * queued value stored under the BigTimeLikeTALNETRO pref. Initialize sends that value when
 * present. A successful reply deletes it, while both failure paths go through Failed, which
 * appends the current hour's UTC timestamp before reporting OnCallFailed with true. The value
 * therefore grows across failed starts and is sent in full on the next attempt.
 */
using System;
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class GetUserInfoStart : NetworkRequest 
	{
		private string _eventType;
		private string _accessToken;

		public GetUserInfoStart( REST restType
		                        , string url
		                        , string eventType
		                        , string accessToken
		                        , bool needToken = true
		                        ) : base(restType, url, needToken) {

			_eventType = eventType;
            _accessToken = accessToken;
		}

		protected override void Initialize () 
		{
			AddField ("cv", "0"); // return cv to VersionAvailable
			AddField ("version", "2.9.3"); // version number
			AddField ("platform", Constants.PLATFORM); // platform number
			AddField ("referral", "1"); // return referral
			AddField ("dd", "1"); // 1 to use tokenExpire			
			AddField ("ddrinsec", "1"); // 1 to use tokenExpireInSec

			// "-1" means no event type, and the field is then left out.
			if(_eventType != "-1")
			{
				AddField ("eventType", _eventType);
			}
			
			string likeTALNETRO = PlayerPrefs.GetString("BigTimeLikeTALNETRO", string.Empty);
			if(likeTALNETRO != string.Empty)
			{
				AddField ("ac", likeTALNETRO); // send else fb like
			}

            AddField("token", _accessToken); // Token from login
			AddField ("ci", "1"); // send flag for spot card
		}

		protected override void ResponseStatus200 ()
		{
			if(_responseCode == 0)
			{
				// Cleared only on success, so a retry or a failure keeps the value for the next
				// call.
				PlayerPrefs.DeleteKey("BigTimeLikeTALNETRO");
					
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
			Failed();
		}
		
		protected override void ResponseStatusNoInternet ()
		{		
			Failed();
		}

		private void Failed()
		{
			// The timestamp has hour granularity, so several failures within one hour add a single
			// entry.
			long utcInteger = Utilities.GetUTCTimeStampOnlyHour();
			string likeTALNETRO = PlayerPrefs.GetString("BigTimeLikeTALNETRO", string.Empty);
			if(likeTALNETRO != string.Empty)
			{
				string timeStamp = utcInteger.ToString();
				// This is a substring check: the stamp is appended after a | separator unless that
				// text already occurs. Example: "A" with a new hour stamp B becomes "A|B".
				if(likeTALNETRO.IndexOf(timeStamp) == -1)
				{
					likeTALNETRO = likeTALNETRO + "|" + timeStamp;
				}
			}
			else
			{
				likeTALNETRO = utcInteger.ToString();
			}
			PlayerPrefs.SetString("BigTimeLikeTALNETRO", likeTALNETRO);

			if(OnCallFailed != null)
			{				
				OnCallFailed(_restType, true);
			}
		}
	}
}
