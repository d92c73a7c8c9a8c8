#if NETFX_CORE
using JNUWP.Http;
#else
#endif


using Newtonsoft.Json;

using SmartLocalization;

using TALNETRO;

using UnityEngine;
using System;
namespace LanlaTix
{
	public class TutorialSaw : NetworkRequest
	{
		private string _accessToken;

		public TutorialSaw(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
		}

		protected override void Initialize()
		{
			AddField("token", _accessToken);
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				PlayerProfile.IsTutorialViewed = true;

				if (OnCallSucceed != null)
				{
					OnCallSucceed(_restType, _responseData);
				}
			}
			else
			{
                RetryCall();
			}
		}

		protected override void ResponseStatus412()
		{
            RetryCall();
		}

		protected override void ResponseStatusFailed()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, false);
			}
		}
	}

    public class GetActivePot : NetworkRequest
    {

        public GetActivePot(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
			
		}

		protected override void Initialize()
		{
			
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
				{
					OnCallSucceed(_restType, _responseData);
				}
			}
			else if (_responseCode == 3)
            {
                DialogInfo message = Constants.GetSimpleInfo("err_no_pot");
                
                ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, message, null, null,
                    // ok
                    (type) =>
                    {
                        Constants.IS_POT_LOADED = true;
                    });
            }
            else
            {
                Constants.IS_POT_LOADED = true;
            }
		}

		protected override void ResponseStatus412()
		{
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, true);
            }
		}

		protected override void ResponseStatusFailed()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, true);
            }
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, true);
			}
		}
    }

    public class GetProductInfo : NetworkRequest
    {
        public GetProductInfo(REST restType, string url, bool needToken = true): base(restType, url, needToken)
        {

        }

        protected override void Initialize()
        {
            AddField("productName", "talnetro-games-19");
            AddField("platform", Constants.PLATFORM);
        }

        protected override void ResponseStatus200()
        {
            string version = Encryption.Encrypt("YOUR_ENCRYPTION_PASSWORD", "YOUR_ENCRYPTION_SALT", "0");
            PlayerPrefs.SetString("ttup", version);
            
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else if (_responseCode == 1)
            {
                DialogInfo message = Constants.GetSpecialInfo("version_available");

                ForegroundManager.Instance.OpenPopupSpecial(POPUP.VERSION_AVAILABLE, message, null, null,
                    // ok
                    (data) =>
                    {
                        if (OnCallSucceed != null)
                        {
                            OnCallSucceed(_restType, _responseData);
                        }
                    },
                    // update
                    (data) =>
                    {
                        NetworkCommunication.Instance.ResetAllData(true);
                        OpenAppStore.Open("YOUR_APP_STORE_ID", "com.winrgames.letsleap");
                    }
                );
            }
            else
            {
                RetryCall();
            }
        }

        protected override void ResponseStatus412()
        {
            if (_responseCode == 2)
            {
                PlatformDebugConsole.Print("ResponseStatus412 Setting to 1.0.2", false);
                string version = Encryption.Encrypt("YOUR_ENCRYPTION_PASSWORD", "YOUR_ENCRYPTION_SALT", "1.0.2");
                PlayerPrefs.SetString("ttup", version);

                DialogInfo message = Constants.GetSpecialInfo("version_need");

                ForegroundManager.Instance.OpenPopupSpecial(POPUP.VERSION_NEED, message, null, null,
                    // update
                    (data) =>
                    {
                        NetworkCommunication.Instance.ResetAllData(true);
                        OpenAppStore.Open("YOUR_APP_STORE_ID", "com.winrgames.letsleap");
                    }
                );
            }
            else
            {
                RetryCall();
            }
        }

        protected override void ResponseStatusFailed()
        {
            RetryCall();
        }

        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }
    }

    public class AddPendingRef : NetworkRequest
    {
        private string _accessToken;
        private string _nameAndLastNames;

        public AddPendingRef(REST restType, string url, string accessToken, string nameAndLastNames, bool needToken = true) : base(restType, url, needToken)
        {
            _accessToken = accessToken;
            _nameAndLastNames = nameAndLastNames;
        }

        protected override void Initialize()
        {
            AddField("token", _accessToken);
            AddField("nameLastNames", _nameAndLastNames);
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                // Success
                string refThanks = LanguageManager.Instance.GetTextValue("TALNETRO.Text.RefThanks");
                string checkBalance = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.CheckBalance");

                ForegroundManager.Instance.OpenPopup2Btn(POPUP.SIMPLE_DIALOG,
                    refThanks,
                    "Info",
                    "Ok",
                    checkBalance,
                    // ok
                    (type) =>
                    {
                        if (OnCallSucceed != null)
                        {
                            OnCallSucceed(_restType, _responseData);
                        }
                    },
                    // check balance
                    (type) =>
                    {
                        if (OnCallSucceed != null)
                        {
                            OnCallSucceed(_restType, _responseData);
                        }

                        if (ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN || 
                            !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN)
                        {
                            if (PanelManager.Instance.type != PANEL.INVITE_STATUS)
                            {
                                PanelManager.Instance.OpenPanel(PANEL.INVITE_STATUS);
                            }
                        }
                        else
                        {
                            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                            {
                                PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.INVITE_STATUS);
                            }
                            else
                            {
                                SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.INVITE_STATUS);
                            }
                        }
                    }
                );
            }
            else
            {
                FailedRequest();
            }
        }

        protected override void ResponseStatus412()
        {
            FailedRequest();
        }

        protected override void ResponseStatusFailed()
        {
            FailedRequest();
        }

        protected override void ResponseStatusNoInternet()
        {
            base.ResponseStatusNoInternet();
        }

        private void FailedRequest()
        {
            DialogInfo message = Constants.GetSimpleInfo("err_request");

            ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, message, null, null,
                // ok
                (type) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                }
            );
        }
    }

    public class EnterReferralCode : NetworkRequest
    {
        private string _fbid;
        private string _refCode;
        private string _accessToken;

        public EnterReferralCode(REST restType, string url, string refCode, string accessToken, string fbid, bool needToken = true) : base(restType, url, needToken)
        {
            _fbid = fbid;
            _refCode = refCode;
            _accessToken = accessToken;
        }

        protected override void Initialize()
        {
            bool isBonus = false;

            if (_refCode != null && _refCode != "")
            {
                isBonus = _refCode.LastIndexOf('!') == _refCode.Length - 1;
            }

            if (!string.IsNullOrEmpty(_fbid))
                AddField("fbid", _fbid);

            AddField("refCode", _refCode);
            AddField("token", _accessToken);
            AddField("productName", "talnetro-games-19");

            if (isBonus)
            {
                AddField("eventName", "user_bonus");
                AddField("gameName", "Bonus");
            }
            else
            {
                AddField("eventName", "user_referral");
                AddField("gameName", "Referral");
            }

            AddField("deviceName", Constants.OS);

            if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == "")
            {
                AddField("potName", "void-pot");    
            }
            else
            {
                AddField("potName", Pots.Instance.CurrentPot.PotId);
            } 
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else
            {
                RefCodeFailed(REF_CODE_ERROR.WRONG);
            }
        }

        protected override void ResponseStatus412()
        {
            switch (_responseCode)
            {
                case 2:
                    RefCodeFailed(REF_CODE_ERROR.ALREADY_USED);
                    break;

                case 3:
                    RefCodeFailed(REF_CODE_ERROR.REFER_HIMSELF);
                    break;

                case 4:
                    RefCodeFailed(REF_CODE_ERROR.ALREADY_USED);
                    break;

                default:
                    RefCodeFailed(REF_CODE_ERROR.BLANK);
                    break;
            }
        }

        protected override void ResponseStatusFailed()
        {
            RefCodeFailed(REF_CODE_ERROR.ERROR);
        }

        protected override void ResponseStatusNoInternet()
        {
            RefCodeFailed(REF_CODE_ERROR.CONNECTION_ERROR);
        }

        private void RefCodeFailed(REF_CODE_ERROR code)
        {
            if (!string.IsNullOrEmpty(_fbid))
            {
                if (OnCallFailed != null)
                {
                    OnCallFailed(_restType, false);
                }

                return;
            }

            switch (code)
            {
                case REF_CODE_ERROR.BLANK:
                    // blank ref code
                    ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("ref_blank_code"), null, null,
                        // ok
                        (type) =>
                        {
                            if (OnCallFailed != null)
                            {
                                OnCallFailed(_restType, false);
                            }
                        }
                    );

                    break;

                case REF_CODE_ERROR.ALREADY_USED:
                    // code already used
                    ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("ref_already_used"), null, null,
                        // ok
                        (type) =>
                        {
                            if (OnCallFailed != null)
                            {
                                OnCallFailed(_restType, false);
                            }
                        }
                    );

                    break;

                case REF_CODE_ERROR.CONNECTION_ERROR:
                    ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSimpleInfo("no_internet"), null, null,
                        // ok
                        (type) =>
                        {
							if (OnCallFailed != null)
                            {
                                OnCallFailed(_restType, true);
                            }
                        });
                    break;

                case REF_CODE_ERROR.REFER_HIMSELF:
                    // referral code is yours
                    ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("ref_self"), null, null,
                        // ok
                        (type) =>
                        {
                            if (OnCallFailed != null)
                            {
                                OnCallFailed(_restType, false);
                            }
                        }
                    );

                    break;

                case REF_CODE_ERROR.WRONG:
                    // wrong ref code
                    ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("ref_invalid_code"), null, null,
                        // ok
                        (type) =>
                        {
                            if (OnCallFailed != null)
                            {
                                OnCallFailed(_restType, false);
                            }
                        }
                    );

                    break;

                default:
                    // error request
                    ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_request"), null, null,
                        // ok
                        (type) =>
                        {
                            if (OnCallFailed != null)
                            {
                                OnCallFailed(_restType, false);
                            }
                        }
                    );

                    break;
            }
        }
    }

    
    public class GetEarnedLists : NetworkRequest
    {
        private string _accessToken;

        public GetEarnedLists(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, needToken)
        {
            _accessToken = accessToken;
        }

        protected override void Initialize()
        {
            AddField("token", _accessToken);
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else
            {
                FailedRequest();
            }
        }

        protected override void ResponseStatus412()
        {
            FailedRequest();
        }

        protected override void ResponseStatusFailed()
        {
            FailedRequest();
        }

        protected override void ResponseStatusNoInternet()
        {
            base.ResponseStatusNoInternet();
        }

        private void FailedRequest()
        {
            DialogInfo message = Constants.GetSimpleInfo("err_request");

            ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, message, null, null,
                // ok
                (data) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                }
            );
        }
    }

    public class GetRefEarnedLists : NetworkRequest
    {
        private string _accessToken;

        public GetRefEarnedLists(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, needToken)
        {
            _accessToken = accessToken;
        }

        protected override void Initialize()
        {
            AddField("token", _accessToken);
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else
            {
                FailedRequest();
            }
        }

        protected override void ResponseStatus412()
        {
            FailedRequest();
        }

        protected override void ResponseStatusFailed()
        {
            FailedRequest();
        }

        protected override void ResponseStatusNoInternet()
        {
            base.ResponseStatusNoInternet();
        }

        private void FailedRequest()
        {
            DialogInfo message = Constants.GetSimpleInfo("err_request");

            ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, message, null, null,
                // ok
                (data) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                }
            );
        }
    }

    public class GetRefPendingLists : NetworkRequest
    {
        private string _accessToken;

        public GetRefPendingLists(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, needToken)
        {
            _accessToken = accessToken;
        }

        protected override void Initialize()
        {
            AddField("token", _accessToken);
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else
            {
                FailedRequest();
            }
        }

        protected override void ResponseStatus412()
        {
            FailedRequest();
        }

        protected override void ResponseStatusFailed()
        {
            FailedRequest();
        }

        protected override void ResponseStatusNoInternet()
        {
            base.ResponseStatusNoInternet();
        }

        private void FailedRequest()
        {
            DialogInfo message = Constants.GetSimpleInfo("err_request");

            ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, message, null, null,
                // ok
                (data) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                }
            );
        }
    }

    public class RegisterApp : NetworkRequest
    {
        public RegisterApp(REST restType, string url, bool needToken = false) : base(restType, url, needToken)
        {

        }

        protected override void Initialize()
        {
            AddField("secret", GetSecret());
            AddField("type", Constants.PLATFORM);
        }

        protected override void ResponseStatus200()
        {
			Debug.Log("LoginAppSucceed");
			if (_responseCode == 0)
            {
                AppRegistration appRegistration = JsonConvert.DeserializeObject<AppRegistration>(_responseData);

                PlayerPrefs.SetString("BigTimeAppID", appRegistration.appId);
                PlayerPrefs.SetString("BigTimeAppToken", appRegistration.token);
                
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
			}
			else
			{
				FailedLoginApp("err_request");
			}
        }

        protected override void ResponseStatus412()
        {
			FailedLoginApp("err_request");
        }

        protected override void ResponseStatusFailed()
        {
			FailedLoginApp("err_problem");
        }

		protected override void ResponseStatusNoInternet()
		{
			if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.LOGO) ||
				(!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.LOGO))
			{
				NetworkCommunication.Instance.DestroyAllObjectsAndReStart(false);
			}
			else
			{
				base.ResponseStatusNoInternet();
			}
		}

		private void FailedLoginApp(string dialogKey)
		{
			ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetInfo(dialogKey), null, null,
				// ok
				(type) =>
				{
					if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) ||
						(!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
					{
						if (PanelManager.Instance.lastType == PANEL.LOGIN_CHOICE || PanelManager.Instance.type == PANEL.NONE)
						{
							PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
						}
					}

					if (OnCallFailed != null)
					{
						OnCallFailed(_restType, false);
					}
				}
			);
		}
	}

    public class RegisterEmail : NetworkRequest
    {
        private string _name;
        private string _lastName;
        private string _password;
        private string _guestId;

        public RegisterEmail(REST restType, string url, string name, string lastName, string password, string guestId, bool needToken = true) : base(restType, url, needToken)
        {
            _name = name;
            _lastName = lastName;
            _password = password;
            _guestId = guestId;
        }

        protected override void Initialize()
        {
            AddField("name", _name);
            AddField("lastName", _lastName);
            AddField("platform", Constants.PLATFORM);

            if (_guestId != null && _guestId != "")
            {
                AddField("gid", _guestId);
            }
            
            AddField("al", "1");
            AddField("pass", _password);
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else if (_responseCode == 1)
            {
                ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_email_duplicate"), null, null,
                    // ok
                    (type) =>
                    {
                        PlayerPrefs.DeleteKey("BigTimeUserID");
                        PlayerPrefs.DeleteKey("BigTimeUserAccessToken");

						if (OnCallFailed != null)
						{
							OnCallFailed(_restType, false);
						}
					}
				);
            }
            else
            {
                ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null,
                    // ok
                    (data) =>
                    {
                        PlayerPrefs.DeleteKey("BigTimeUserID");
                        PlayerPrefs.DeleteKey("BigTimeUserAccessToken");

						if (OnCallFailed != null)
						{
							OnCallFailed(_restType, false);
						}
					}
				);
            }
        }

        protected override void ResponseStatus412()
        {
            LoginEmailFailed();
        }

        protected override void ResponseStatusFailed()
        {
            ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null,
                // ok
                (data) =>
                {
                    PlayerPrefs.DeleteKey("BigTimeUserID");
                    PlayerPrefs.DeleteKey("BigTimeUserAccessToken");

					if (OnCallFailed != null)
					{
						OnCallFailed(_restType, false);
					}
				}
			);
        }

        protected override void ResponseStatusNoInternet()
        {
            PlayerPrefs.DeleteKey("BigTimeUserID");
            PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
            
            base.ResponseStatusNoInternet();
        }
    }

    public class AddAppBonusCredit : NetworkRequest
    {
        private string _accessToken;

        private string _eventId;
        private string _md5Salt;
        private string _userId;
        private string _num;

        private string _gameId;

        private string _code;
        private string _slots;

        public AddAppBonusCredit(REST restType, string url, string accessToken, string eventId, string md5Salt, string userId, string num, string gameId, string code = "", bool needToken = true) : base(restType, url, needToken)
        {
            _accessToken = accessToken;

            _eventId = eventId;
            _md5Salt = md5Salt;
            _userId = userId;
            _num = num;
            _gameId = gameId;

            _code = code;
            _slots = "";
        }

        protected override void Initialize()
        {
            AddField("token", _accessToken);

            string md5 = "";

			if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == "")
            {
                md5 = MD5Core.GetHashString(_eventId + _md5Salt + _userId + "_" + _num).ToLower();
            }
            else
            {
                md5 = MD5Core.GetHashString(_eventId + _md5Salt + _userId + Pots.Instance.CurrentPot.PotId + _num).ToLower();
            }

            int special = NetworkCommunication.Instance.GetSpecialEvent(_eventId);

            AddField("num", _num);
            AddField("special", special.ToString());
            AddField("manual", "0");
            AddField("eventName", _eventId);
            AddField("productName", "talnetro-games-19");
            AddField("gameName", _gameId);
            AddField("deviceName", Constants.OS);

            if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == "")
            {
                AddField("potName", "void-pot");
            }
            else
            {
                AddField("potName", Pots.Instance.CurrentPot.PotId);
            }
            
            AddField("key", md5);
            AddField("method", "1");

            if (_code != null && _code != "")
            {
                AddField("code", _code);
            }

            if (_slots != null && _slots != "")
            {
                AddField("slots", _slots);
            }
        }

        protected override void ResponseStatus200()
        {
			Debug.Log(" AddAppBonusCredit _responseCode " + _responseCode);
			if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else if (_responseCode == 7)
            {
                ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("bonus_invalid_code"), null, null,
                    // ok
                    (type) =>
                    {
                        if (OnCallFailed != null)
                        {
                            OnCallFailed(_restType, false);
                        }
                    }
                );
            }
            else if (_responseCode == 8)
            {
                ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("bonus_already_used"), null, null,
                    // ok
                    (type) =>
                    {
                        if (OnCallFailed != null)
                        {
                            OnCallFailed(_restType, false);
                        }
                    }
                );
            }
            else if (_responseCode == 9)
            {
                ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("bonus_expired"), null, null,
                    // ok
                    (type) =>
                    {
                        if (OnCallFailed != null)
                        {
                            OnCallFailed(_restType, false);
                        }
                    }
                );
            }
            else
            {
                OfflineCache.Instance.Data.QueueCredits = null;
                OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");

                if (OnCallFailed != null)
                {
                    OnCallFailed(_restType, false);

                }
            }
        }

        protected override void ResponseStatus412()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }

        protected override void ResponseStatusFailed()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }

        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, true);
            }
        }
    }

    public class AddCredit : NetworkRequest
    {
        private string _accessToken;

        private string _addCreditEvents;

        private string _eventId;
        private string _md5Salt;
        private string _userId;
        private string _num;

        private string _gameId;

        private string _code;
        private string _slots;

        public AddCredit(REST restType, string url, string accessToken, string addCreditEvents, string eventId, string md5Salt, string userId, string num, string gameId, string code = "", string slots = "", bool needToken = true) : base(restType, url, needToken)
        {
            _accessToken = accessToken;
            _addCreditEvents = addCreditEvents;

            _eventId = eventId;
            _md5Salt = md5Salt;
            _userId = userId;
            _num = num;
            _gameId = gameId;

            _code = code;
            _slots = slots;
        }

        protected override void Initialize()
        {
            AddField("token", _accessToken);

            if (_addCreditEvents != null && _addCreditEvents != "")
            {
                AddField("combo", _addCreditEvents);
            }
            else
            {
                string md5 = "";

				if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == "")
                {
                    md5 = MD5Core.GetHashString(_eventId + _md5Salt + _userId + "_" + _num).ToLower();
                }
                else
                {
                    md5 = MD5Core.GetHashString(_eventId + _md5Salt + _userId + Pots.Instance.CurrentPot.PotId + _num).ToLower();
                }

                int special = NetworkCommunication.Instance.GetSpecialEvent(_eventId);

                AddField("num", _num);
                AddField("special", special.ToString());
                AddField("manual", "0");
                AddField("eventName", _eventId);
                AddField("productName", "talnetro-games-19");
                AddField("gameName", _gameId);
                AddField("deviceName", Constants.OS);

				if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == "")
                {
                    AddField("potName", "void-pot");
                }
                else
                {
                    AddField("potName", Pots.Instance.CurrentPot.PotId);
                }

                AddField("key", md5);
                AddField("method", "1");

                if (_code != null && _code != "")
                {
                    AddField("code", _code);
                }

                if (_slots != null && _slots != "")
                {
                    AddField("slots", _slots);
                }
            }
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else if (_responseCode == 7)
            {
                ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("bonus_invalid_code"), null, null,
                    // ok
                    (type) =>
                    {
                        if (OnCallFailed != null)
                        {
                            OnCallFailed(_restType, false);
                        }
                    }
                );
            }
            else if (_responseCode == 8)
            {
                ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("bonus_already_used"), null, null,
                    // ok
                    (type) =>
                    {
                        if (OnCallFailed != null)
                        {
                            OnCallFailed(_restType, false);
                        }
                    }
                );
            }
            else if (_responseCode == 9)
            {
                ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("bonus_expired"), null, null,
                    // ok
                    (type) =>
                    {
                        if (OnCallFailed != null)
                        {
                            OnCallFailed(_restType, false);
                        }
                    }
                );
            }
            else
            {
                OfflineCache.Instance.Data.QueueCredits = null;
                OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");

                if (OnCallFailed != null)
                {
                    OnCallFailed(_restType, false);

                }
            }
        }

        protected override void ResponseStatus412()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }

        protected override void ResponseStatusFailed()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }

        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, true);
            }
        }
    }
}
