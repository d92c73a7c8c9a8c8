using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TALNETRO;
using UnityEngine;

namespace LanlaTix
{
	/// <summary>
	/// Base of one REST call. Start builds the form and WaitForRequest posts it and dispatches by
	/// HTTP status. Subclasses supply the fields and the handlers.
	/// </summary>
	public abstract class NetworkRequest
	{
		public Action<REST, string> OnCallSucceed;
		/// <summary>
		/// The bool is true from the base no-internet path and when retries run out.
		/// </summary>
		public Action<REST, bool> OnCallFailed;

		protected REST _restType;
		protected int _responseCode;
		protected string _responseData;
		protected string _appId;

		private string _url;
		private bool _needToken;
		private string _appToken;
		private int _tries;
		private WWWForm _form;
		private Dictionary<string, string> _fields;

		protected NetworkRequest(REST restType, string url, bool needToken)
		{
			_restType = restType;
			_url = url;
			_needToken = needToken;
			// -1 means no code was read. ReadBody falls back to it when the body has no integer
			// code.
			_responseCode = -1;
			_responseData = string.Empty;
			_tries = 0;
		}

		#region Public Method
		// Prepares the form: app credentials first, then the request's own fields. Sends nothing.
		public void Start()
		{
			// The credentials are read again at every Start, so a retry sends the values stored at
			// that time.
			_appId = PlayerPrefs.GetString("BigTimeAppID", string.Empty);
			_appToken = PlayerPrefs.GetString("BigTimeAppToken", string.Empty);
			// A fresh form and map each time, so a retry does not carry the fields of the earlier
			// try.
			_form = new WWWForm();
			_fields = new Dictionary<string, string>();

			if (_needToken)
			{
				AddField("appId", _appId);
				AddField("appToken", _appToken);
			}

			// Subclass fields come after the credentials.
			Initialize();
		}

		// true = the request can't be sent (no url, or a field without a value)
		public bool CheckNullAndEmpty()
		{
			// _fields is null until Start has run. A field stored as null or empty counts as
			// missing, even though the form sends it as empty text.
			if (string.IsNullOrEmpty(_url) || _fields == null)
			{
				return true;
			}

			foreach (KeyValuePair<string, string> field in _fields)
			{
				if (string.IsNullOrEmpty(field.Value))
				{
					return true;
				}
			}

			return false;
		}

		// Posts the form and hands the reply to the matching ResponseStatus handler.
		public IEnumerator WaitForRequest()
		{
			WWW www = new WWW(_url, _form);
			yield return www;

			int status = GetStatus(www);
			// 0 or less: no reply could be read.
			if (status <= 0)
			{
				// The body is not read on this path, so _responseCode and _responseData keep their
				// earlier values.
				www.Dispose();
				// A log-in in the main scene that can't reach the server: the no-internet popup, then back to the login choice;
				// elsewhere, and for other requests, the request's own no-internet path.
				bool inMain = ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN || !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN;
				if (inMain && (_restType == REST.REGISTER_APP || _restType == REST.LOGIN_GUEST || _restType == REST.LOGIN_EMAIL || _restType == REST.REGISTER_EMAIL || _restType == REST.LOGIN_FB))
				{
					NetworkCommunication.Instance.FailedTimeoutLogin();
				}
				else
				{
					ResponseStatusNoInternet();
				}
				yield break;
			}

			// The body is parsed for every status that was read, so the 412 and failure handlers
			// see the server's code and data too.
			ReadBody(www.text);
			www.Dispose();

			if (status == 200)
			{
				ResponseStatus200();
			}
			else if (status == 412)
			{
				ResponseStatus412();
			}
			else
			{
				ResponseStatusFailed();
			}
		}
		#endregion

		#region Protected Method
		protected abstract void Initialize();

		protected abstract void ResponseStatus200();

		protected abstract void ResponseStatus412();

		protected abstract void ResponseStatusFailed();

		protected virtual void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, true);
			}
		}

		protected void AddField(string key, string value)
		{
			// A repeated key keeps only its last value in the map.
			_fields[key] = value;
			// The form gets empty text for null, while the map keeps null so CheckNullAndEmpty
			// still flags it.
			_form.AddField(key, value == null ? string.Empty : value);
		}

		// Sends the same request again (fields rebuilt), at most Constants.MAX_TRIES times.
		protected void RetryCall()
		{
			// Counted before the check, so with MAX_TRIES 3 calls one to three resend and the
			// fourth reports failure.
			_tries++;
			if (_tries > Constants.MAX_TRIES)
			{
				if (OnCallFailed != null)
				{
					OnCallFailed(_restType, true);
				}
				return;
			}

			Start();
			// Runs the next post as a coroutine through TimeManager; this returns before it ends.
			TimeManager.Instance.AddTimer(WaitForRequest());
		}

		protected void LoginEmailFailed()
		{
			// The callback given here deletes the stored user id and access token before reporting
			// the failure with false.
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null,
				(data) =>
				{
					PlayerPrefs.DeleteKey("BigTimeUserID");
					PlayerPrefs.DeleteKey("BigTimeUserAccessToken");

					if (OnCallFailed != null)
					{
						OnCallFailed(_restType, false);
					}
				}, null, TextAnchor.UpperCenter);
		}

		// The device's app secret: md5 of the device id and the salt, checked by the server on app registration.
		protected string GetSecret()
		{
			return MD5Core.GetHashString(NetworkCommunication.Instance.GetUniqueIdentifier() + NetworkCommunication.MD5_SALT).ToLower();
		}
		#endregion

		#region Private Method
		// HTTP status of the reply; 0 when the server could not be reached.
		private int GetStatus(WWW www)
		{
			string statusLine = null;
			if (www.responseHeaders != null)
			{
				// Unity puts the status line under STATUS, for example "HTTP/1.1 412 Precondition
				// Failed".
				www.responseHeaders.TryGetValue("STATUS", out statusLine);
			}

			if (string.IsNullOrEmpty(statusLine))
			{
				// No status line and no error is taken as 200.
				if (string.IsNullOrEmpty(www.error))
				{
					return 200;
				}
				// Otherwise the error text is searched for a code, so "404 Not Found" gives 404.
				statusLine = www.error;
			}

			// The first token that parses as an integer wins. "HTTP/1.1" does not parse, so the
			// code after it is taken.
			foreach (string part in statusLine.Split(' '))
			{
				int code;
				if (int.TryParse(part, out code))
				{
					return code;
				}
			}

			// No number found gives 0, which WaitForRequest treats as no connection.
			return 0;
		}

		// Body {"code":n,"data":...}: data kept as raw text for strings and numbers, JSON text otherwise.
		private void ReadBody(string body)
		{
			// Reset first, so a failed parse never leaves the values of an earlier reply.
			_responseCode = -1;
			_responseData = string.Empty;

			try
			{
				// DateParseHandling.None keeps date-like strings as text, exactly as sent.
				JObject reply = JsonConvert.DeserializeObject<JObject>(body, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
				if (reply == null)
				{
					return;
				}

				JToken code = reply["code"];
				// A code that is not an integer, such as "0" as a string, leaves -1.
				if (code != null && code.Type == JTokenType.Integer)
				{
					_responseCode = (int)code;
				}

				JToken data = reply["data"];
				if (data == null || data.Type == JTokenType.Null)
				{
					_responseData = string.Empty;
				}
				else if (data.Type == JTokenType.String)
				{
					// Strings come back unquoted. Other values come back as compact JSON, so 5
					// gives "5" and {"a":1} gives {"a":1}.
					_responseData = (string)data;
				}
				else
				{
					_responseData = data.ToString(Formatting.None);
				}
			}
			catch (JsonException)
			{
				// A body that is not JSON, such as an HTML error page, leaves -1 and empty data.
				_responseCode = -1;
				_responseData = string.Empty;
			}
		}
		#endregion
	}
}
