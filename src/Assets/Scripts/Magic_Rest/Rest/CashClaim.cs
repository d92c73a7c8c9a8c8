using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
		/// <summary>
		/// Requests a cash claim to an email address. The amount is sent as given, without
		/// decryption.
		/// </summary>
		public class CashClaim : NetworkRequest
		{
				//We need the access token in order to process every request

				private string _accessToken;
				private string _cashemail;
				private string _amount;
				private string _md5Salt;
				private string _userId;

				public CashClaim (REST restType, string url, string accessToken, string cashEmail, string md5Salt, string userId, string amount, bool needToken = true) : base (restType, url, needToken)
				{
						//Initialized fields for every rest
						_accessToken = accessToken;
						_md5Salt = md5Salt;
						_userId = userId;
						_cashemail = cashEmail;
						_amount = amount;
				}

				protected override void Initialize ()
				{
						//Enter the rest api field here
						AddField ("token", _accessToken);
						AddField ("cashemail", _cashemail);
						AddField ("amount", _amount);
						// The hash order is user id, salt, product name, email, amount. This
						// differs from the bank requests, which put the salt before the user id.
						// The product literal must match the productName field.
						string md5 = (MD5Core.GetHashString (_userId + _md5Salt + "talnetro-games-19" + _cashemail + _amount)).ToLower ();
						AddField ("key", md5);
						AddField ("productName", "talnetro-games-19");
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
								Failed ();
						}
				}

				//Response Status 412 Precondition Failed (response from the rest server when the request fails)
				protected override void ResponseStatus412 ()
				{
						Failed ();
				}

				//Response Status failed (response from the rest server when the request fails)
				protected override void ResponseStatusFailed ()
				{
						Failed ();
				}

				//When there is no internet and the game can't call the rest service
				protected override void ResponseStatusNoInternet ()
				{
						Failed ();
				}

				/// <summary>
				/// No popup is shown on any failure, including no internet. The caller gets
				/// OnCallFailed directly and must inform the user.
				/// </summary>
				private void Failed ()
				{
										if (OnCallFailed != null) {
												OnCallFailed (_restType, false);
										}
				}
		}
}
