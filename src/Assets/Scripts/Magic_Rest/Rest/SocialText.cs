using UnityEngine;
using Newtonsoft.Json;
using TALNETRO;

namespace LanlaTix
{
		/// <summary>
		/// Loads share texts and optional user messages. Names are matched against "facebook" and
		/// "twitter".
		/// </summary>
		public class SocialText : NetworkRequest
		{
		//Every initialization of Field should be called at Initialization

				private const string FACEBOOK = "facebook";
				private const string TWITTER = "twitter";
				private string _userId;

				public SocialText (REST restType, string url, string userId, bool needToken = true) : base (restType, url, needToken)
				{
						_userId = userId;
				}

				protected override void Initialize ()
				{
						// userId is sent only when it is not null or empty, so the request works
						// without a user.
						if (!string.IsNullOrEmpty (_userId)) {
								AddField ("userId", _userId);
						}
				}

				//When the call comes back with a 200 OK
				protected override void ResponseStatus200 ()
				{
						//	_responseCode serves as a subset custom response code. The response code is placed in rest service.
					
						//For example we give different response code to User name taken (1), Password wrong (2), E-mail taken (3)
					
						//This checks if the response is the first one.
						if (_responseCode == 0) {
								// The body has two shapes: an object with dtext and umessages, or
								// a bare SocialTextInfo array. Any exception in the first branch
								// lands in the catch. This includes a null umessages or a throw
								// from the popups. If the array parse also fails, the exception
								// escapes.
								try {
										TextInfo textinfo = JsonConvert.DeserializeObject<TextInfo> (_responseData);
										SetSocialText (textinfo.dtext);
					
										if (textinfo.umessages.Length>0) {
												int count = 0;
												// Messages are shown one at a time, starting at
												// index 0.
												CheckPopup (textinfo.umessages, count);	
										}
					
								} catch (System.Exception){
										SocialTextInfo[] socialTextInfos = JsonConvert.DeserializeObject<SocialTextInfo[]> (_responseData);
										SetSocialText (socialTextInfos);
								}
								//We use the once call succeed to to succeed the call
								if (OnCallSucceed != null) {
										// Success fires right away, without waiting for the
										// message popups to close.
										OnCallSucceed (_restType, _responseData);
								}
						} else {
								if (OnCallFailed != null) {
										OnCallFailed (_restType, false);
								}
						}
			
				}
		
				/// <summary>
				/// Each next message opens only from the previous popup's dismiss callback, so one
				/// popup shows at a time. Messages without popup set are skipped. count must be
				/// below msgInfos.Length.
				/// </summary>
				private void CheckPopup (MessageTextInfo[] msgInfos, int count)
				{
						if (msgInfos [count].popup) {
								long tickets = msgInfos [count].reward;
								// A positive reward shows the ticket popup and credits on dismiss.
								// A zero or negative reward shows a plain text popup instead.
								if (tickets > 0) {
										ForegroundManager.Instance.OpenPopupSpecial (POPUP.TICKET_EARNED, Constants.GetSpecialInfo ("watched_video"),
											new long[]{tickets}, new string[]{ Conversion.AddCommas (tickets) },
												(type) => {
														// The reward is passed as int, so it must fit in int
														// range.
														ScoreManager.Instance.AddCredit ("Rewards", "rewards", (int)tickets, 0);
														count++;
														if (count < msgInfos.Length) {
																CheckPopup (msgInfos, count);			
														}
												}, null, TextAnchor.UpperCenter, BUTTON_NUM.ONE);
								} else {
                                        Debug.Log("msgInfos[count].buttonText = " + msgInfos[count].buttonText);
                                        ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, msgInfos[count].message, msgInfos[count].subject, msgInfos[count].buttonText,
														(obj) =>
														{
																// The link is opened only when non-empty. The next
																// message still follows either way.
																if(!string.IsNullOrEmpty(msgInfos[count].buttonLink)){
									                                        Application.OpenURL(msgInfos[count].buttonLink);		
																}


																count++;
																if (count < msgInfos.Length) {
																CheckPopup (msgInfos, count);			
								}	
															}, TextAnchor.UpperCenter);
								}
						} else if (count + 1 < msgInfos.Length) {
								// This skips a message that has no popup and moves to the next
								// one.
								CheckPopup (msgInfos, count + 1);
						}
				}
		
				private void SetSocialText (SocialTextInfo[] sText)
				{
						foreach (SocialTextInfo si in sText) {
								// Names match regardless of case. Unknown names are ignored, and a
								// later duplicate overwrites the earlier text. A null name throws.
								if (si.name.ToLower () == FACEBOOK) {
										Constants.FACEBOOK_TEXT = si.text;
								} else if (si.name.ToLower () == TWITTER) {
										Constants.TWITTER_TEXT = si.text;
								}
						}
				}

				//Response Status 412 Precondition Failed (response from the rest server when the request fails)
				protected override void ResponseStatus412 ()
				{
						if (OnCallFailed != null) {
								OnCallFailed (_restType, false);
						}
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
