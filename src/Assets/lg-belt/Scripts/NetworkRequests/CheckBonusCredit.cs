/*
 * Asks the server to credit a bonus for an event and reports the result. Initialize sends the
 * token, the event id, and the special code that NetworkCommunication gives for that event.
 * ResponseStatus200 passes code 0 to OnCallSucceed, shows a notice for code 8, and reports every
 * other outcome through OnCallFailed without retrying. Only the no-internet path passes true as
 * the second argument of OnCallFailed.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class CheckBonusCredit : NetworkRequest 
	{
		private string _accessToken;
		private string _eventId;
		private string _md5Salt;
		/// <summary>
		/// Only accessToken and eventId are kept from these arguments.
		/// </summary>
		public CheckBonusCredit(REST restType
		                        , string url
		                        , string accessToken
		                        , string eventId
			                    , string userId
			                    , string gameId
		                        , bool needToken = true
		                        ) : base(restType, url, needToken) 
		{
			_accessToken = accessToken;
			_eventId = eventId;
		}
		
		protected override void Initialize () 
		{
			AddField ("token", _accessToken);
			int specialCode = NetworkCommunication.Instance.GetSpecialEvent(_eventId);
			AddField ("special", specialCode.ToString());
			AddField ("eventName", _eventId);
			AddField ("productName", "talnetro-games-19");
		}
		
		protected override void ResponseStatus200 ()
		{
			PlatformDebugConsole.Print(" CheckBonusCredit _responseCode " + _responseCode);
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
			// The failure callback runs from the popup's callback, so callers hear of code 8 only
			// after the popup responds.
			case 8:
			{
				// Bonus already used
				ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG
				                                      , Constants.GetSimpleInfo("bonus_already_used")
				                                      , null
				                                      , null
				                                      , (string type)=>
				                                      {
					if(OnCallFailed != null)
					{				
						OnCallFailed(_restType, false);
					}
				});
				break;
			}			
			default:
			{
				if(OnCallFailed != null)
				{
					OnCallFailed(_restType, false);
				}
				break;
			}
			}
		}
		
		protected override void ResponseStatus412 ()
		{
			if(OnCallFailed != null)
			{				
				OnCallFailed(_restType, false);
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
				OnCallFailed(_restType, true);
			}
		}
	}
}
