using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
		/// <summary>
		/// Deposits to the bank. The amount arrives encrypted and is decrypted here, because the
		/// server expects the plain value.
		/// </summary>
		public class BankDeposit : NetworkRequest
		{
				private string _md5Salt;
				private string _userId;
				private string _amount;
				private string _userToken;

				public BankDeposit (REST restType, string url, string amount, string md5Salt, string userId, string userToken, bool needToken = true) : base (restType, url, needToken)
				{
						_amount = amount;
						_md5Salt = md5Salt;
						_userId = userId;
						_userToken = userToken;
				}

				protected override void Initialize()
				{
						// The same decrypted string must be both sent and hashed, or the key will
						// not match the amount.
						string amountValue = Encryption.DecryptLong("<ENCODE_KEY>", "<ENCODE_PASSWORD>", _amount).ToString();
						// The key is the lowercase MD5 of event name, salt, user id, "Bank" and
						// amount, in that order. The eventName and gameName fields below must
						// carry the same literals.
						string md5 = (MD5Core.GetHashString("Bank_Deposit" + _md5Salt + _userId + "Bank" + amountValue)).ToLower();
						AddField("token", _userToken);
						AddField("amount", amountValue);
						AddField("eventName", "Bank_Deposit");
						AddField("productName", "talnetro-games-19");
						AddField("gameName", "Bank");
						AddField("deviceName", Constants.OS);
						AddField("key", md5);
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
								BankFailed ();
						}
				}
		
				//Response Status 412 Precondition Failed (response from the rest server when the request fails)
				protected override void ResponseStatus412 ()
				{
						BankFailed ();
				}
		
				//Response Status failed (response from the rest server when the request fails)
				protected override void ResponseStatusFailed ()
				{
						BankFailed ();
				}

				/// <summary>
				/// Every failure shows the same popup. OnCallFailed fires only after it is
				/// dismissed.
				/// </summary>
				private void BankFailed ()
				{
						ForegroundManager.Instance.OpenPopupSimple (POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo ("err_request"),
								null, null, 
								(a) => {
										if (OnCallFailed != null) {
												OnCallFailed (_restType, false);
										}
								}, null, TextAnchor.UpperCenter);
				}
		}
}
