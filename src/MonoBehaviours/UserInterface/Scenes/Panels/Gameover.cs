using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using LanlaTix;
using TALNETRO;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using Facebook.Unity;
using UnityEngine.Analytics;

public class Gameover : Panel {

/* Components */
	public Animator             overlay;
	public Transform            header;
	public Text                 bestScoreText;
	public Button               homeButton;
	public Button               restartButton;
	public Button               freeStuffButton;
	public Button               freeButton;
	public Button               shareButton;
	public Button               levelSelectButton;
	public Button               retryLevelButton;
	public Button               nextLevelButton;
	public ScoreBoard           scoreBoard;


/* Properties */
	public GameObject           loading;
	public GameObject           noConnection;
	public LeaderboardContent   leaderContent;
	public ShowEndGamePopup     challenge;
	public ShowEndGamePopup     levelup;
	public GameObject           proTip;

	private bool         _isChallenge;
	private bool         _isFadeOut;
	private int          _openParameterId;
	private int          _countToReload;
	private long         _score;
	private long         _scoreTickets;
	private long         _ingameTicket;
	private long         _bestScore;
	private long         _submittedScore;
	private const int    MAX_CACHE = 10;
	private int          _gameOverCount;
	private bool         _havePlayer;

/* Ticket encryption */
	private const string kTicketKey1 = "TICKET_KEY_1_PLACEHOLDER";
	private const string kTicketKey2 = "TICKET_KEY_2_PLACEHOLDER";

/* Kiip Reward Request */
	private string       _ticket = string.Empty;
	private const string kKey1 = "KIIP_KEY_1_PLACEHOLDER";
	private const string kKey2 = "KIIP_KEY_2_PLACEHOLDER";

/* Actions */
	private static  bool       _isFirstTimeTutorial = false;

/* From MonoBehaviour */
	private void  OnEnable () {
	/* Toggle buttons */
		OnEnabled();
		ToggleInteractiveButtons(false);
		_isFadeOut = false;

		if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
            _scoreTickets = ScoreManager.Instance.GetQueuedScore(PlatformPanelManager.Instance.gameInfo.IdAsString, PlatformPanelManager.Instance.gameInfo.ScoreEventID);
		} else {
			_scoreTickets = ScoreManager.Instance.GetQueuedScore(SceneManager.Instance.gameInfo.IdAsString, SceneManager.Instance.gameInfo.ScoreEventID);
		}

    /* Get score */
     	_score        = ScoreManager.Instance.LastScore;
     	_ingameTicket = ForegroundManager.Instance.ingameUI.inGameTicket;

    /* Get leaderboard */
     	loading.SetActive(false);
        leaderContent.ResetPosition();

    /* Ticket meter */
    	scoreBoard.Init(_ingameTicket, _scoreTickets, _score);
    	ScoreManager.Instance.SetCountTickets(scoreBoard.totalTickets);

    /* Look for events */
        NetworkCommunication.OnLeaderSucceed   += OnLeaderSucceed;
        NetworkCommunication.OnLeaderFailed    += OnLeaderFailed;
        LevelSlider.onLevelUp                  += OnLevelup;
        ScoreManager.OnAddCreditDone           += OnAddedCredit;
        ScoreBoard.onScoreUpdate               += OnScoreUpdate;

    /* Analytics mini game played */
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
            if (PlatformPanelManager.Instance.gameInfo.IdAsString != string.Empty) {
                var gameData = new Dictionary<string, object> {
                    { "Game Name", PlatformPanelManager.Instance.gameInfo.IdAsString }
                };
                Analytics.CustomEvent("Played Game", gameData);
            }
        } else {
            if (SceneManager.Instance.gameInfo.IdAsString != string.Empty) {
                var gameData = new Dictionary<string, object> {
                    { "Game Name", SceneManager.Instance.gameInfo.IdAsString }
                };
                Analytics.CustomEvent("Played Game", gameData);
            }
        }

    /* Load leaderboard */
     	proTip.SetActive(false);
     	leaderContent.transform.parent.gameObject.SetActive(false);
     	loading.SetActive(true);

     	Kiip.sessionFailedToStartEvent      += sessionFailedToStartEvent;
		Kiip.sessionStartedEvent            += sessionStartedEvent;
		Kiip.onSaveMomentFailedEvent        += onSaveMomentFailedEvent;
		Kiip.onSaveMomentFinishedEvent      += onSaveMomentFinishedEvent;

	/* Can be used to recieve the attributes of the moment (e.g. items this moment will drop in game).*/
		Kiip.onContentEvent                 += onContentEvent;

	/* Triggered when the notification is shown, or in the case of a modal or poptart,
	* when the view controller has presented and is visible.*/
		Kiip.onShowNotificationEvent        += onShowNotificationEvent;
		Kiip.onClickNotificationEvent       += onClickNotificationEvent;
		Kiip.onDismissNotificationEvent     += onDismissNotificationEvent;
		Kiip.onShowModalEvent               += onShowModalEvent;
		Kiip.onDismissModalEvent            += onDismissModalEvent;
		Kiip.onShowPoptartEvent             += onShowPoptartEvent;
		Kiip.onDismissPoptartEvent          += onDismissPoptartEvent;
		Kiip.onVideoShowEvent               += onVideoShowEvent;
		Kiip.onVideoDismissEvent            += onVideoDismissEvent;
	}

	private void  OnDisable () {
		_isChallenge = false;
		NetworkCommunication.OnLeaderSucceed   -= OnLeaderSucceed;
		NetworkCommunication.OnLeaderFailed    -= OnLeaderFailed;
		LevelSlider.onLevelUp                  -= OnLevelup;
		ScoreManager.OnAddCreditDone           -= OnAddedCredit;
		ScoreBoard.onScoreUpdate               -= OnScoreUpdate;

		if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) || (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN)) {
			overlay.gameObject.SetActive(false);
		}

		Kiip.sessionFailedToStartEvent      -= sessionFailedToStartEvent;
		Kiip.sessionStartedEvent            -= sessionStartedEvent;
		Kiip.onSaveMomentFailedEvent        -= onSaveMomentFailedEvent;
		Kiip.onSaveMomentFinishedEvent      -= onSaveMomentFinishedEvent;

		Kiip.onContentEvent                 -= onContentEvent;

		Kiip.onShowNotificationEvent        -= onShowNotificationEvent;
		Kiip.onClickNotificationEvent       -= onClickNotificationEvent;
		Kiip.onDismissNotificationEvent     -= onDismissNotificationEvent;
		Kiip.onShowModalEvent               -= onShowModalEvent;
		Kiip.onDismissModalEvent            -= onDismissModalEvent;
		Kiip.onShowPoptartEvent             -= onShowPoptartEvent;
		Kiip.onDismissPoptartEvent          -= onDismissPoptartEvent;
		Kiip.onVideoShowEvent               -= onVideoShowEvent;
		Kiip.onVideoDismissEvent            -= onVideoDismissEvent;
	}

/* Callbacks */
	private void OnAddedCredit (bool isSendingData) {
    	if (NetworkCommunication.Instance.isOnline && isSendingData) {
			if (AdMediator.Instance.IsAdsLoaded) {
	    	    long totalTicket = Encryption.DecryptLong(kTicketKey1, kTicketKey2, PlayerProfile.DrawPoints) + scoreBoard.totalTickets;
	    	    if (_isChallenge) {
	    	    	_isChallenge = false;
					if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                    	totalTicket += PlatformPanelManager.Instance.GetChallengeTickets();
                    } else {
                    	totalTicket += SceneManager.Instance.GetChallengeTickets();
                    }
	    	    }
	    	    PlayerProfile.DrawPoints = Encryption.Encrypt(kTicketKey1, kTicketKey2, totalTicket);

				if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
					if (PlatformPanelManager.Instance.gameInfo != null && PlatformPanelManager.Instance.gameInfo.IdAsString.ToLower().IndexOf("slot") == -1) {
		    			long ltp = Encryption.DecryptLong(kTicketKey1, kTicketKey2, PlayerProfile.LifeTimePoints) + scoreBoard.totalTickets;
		    			PlayerProfile.LifeTimePoints = Encryption.Encrypt(kTicketKey1, kTicketKey2, ltp);
					}
				} else {
					if (SceneManager.Instance.gameInfo != null && SceneManager.Instance.gameInfo.Id.ToString().ToLower().IndexOf("slot") == -1) {
		    			long ltp = Encryption.DecryptLong(kTicketKey1, kTicketKey2, PlayerProfile.LifeTimePoints) + scoreBoard.totalTickets;
		    			PlayerProfile.LifeTimePoints = Encryption.Encrypt(kTicketKey1, kTicketKey2, ltp);
					}
				}

				OfflineCache.Instance.Data.DrawPoints = PlayerProfile.DrawPoints;
				OfflineCache.Instance.Data.LifeTimePoints = PlayerProfile.LifeTimePoints;
				OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
				OfflineCache.Instance.UpdateOfflineLevelData();
				ForegroundManager.Instance.stripPanel.SetPlayerOffline();
			} else {
				NetworkCommunication.Instance.GetUserStart();
			}
        } else {
        	if (PlayerProfile.Name != null && PlayerProfile.Name != string.Empty && PlayerProfile.Name.IndexOf("no name") == -1) {
				OfflineCache.Instance.UpdateOfflineLevelData();
	    		ForegroundManager.Instance.stripPanel.SetPlayerOffline();
        	} else {
				NetworkCommunication.Instance.GetUserStart();
			}
        }
    }

/* User */
    public void UpdateGameover (bool isSucceed) {
    /* SCORE UPDATE COMPLETE */
        if (isSucceed) {
        /* Score animate rolling */
            scoreBoard.PlayStep();

        /* ANALYTIC: Player finish playing game. Does not account for current player played level */
            if (Constants.IS_FIRST_TIME_TUTORIAL && PlayerPrefs.GetInt("PlayedOnce", 0) == 0) {

                if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                    var gameData = new Dictionary<string, object> {
                        { "Game Name", PlatformPanelManager.Instance.gameInfo.IdAsString }
                    };
                    Analytics.CustomEvent("Played First Game", gameData);
                } else {
                    var gameData = new Dictionary<string, object> {
                        { "Game Name", SceneManager.Instance.gameInfo.IdAsString }
                    };
                    Analytics.CustomEvent("Played First Game", gameData);
                }

                PlayerPrefs.SetInt("PlayedOnce", 1);
            }
    /* SCORE UPDATE TIMEOUT */
        } else {
            ToggleInteractiveButtons(true);
        }
    }

/* Reconnect */
	public void SetReconnect () {
        scoreBoard.Init(_ingameTicket, _scoreTickets, _score);
    }

/* Challenge */
    public void ShowChallenge (string[] descriptions) {
        _isChallenge = true;
    	challenge.ShowPopup(descriptions);
    }

/* ScoreBoard */
    private void OnScoreUpdate () {
        ToggleInteractiveButtons(true);
    }

/* Levelup */
    private void OnLevelup (bool isLevelup) {
        if (isLevelup && (!Constants.IS_FIRST_TIME_TUTORIAL)) {
            AudioManager.Play("Audio/SFX/Shell/Level Up", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);
            long level = Encryption.DecryptLong(kTicketKey1, kTicketKey2, PlayerProfile.Level.Number);

            /* ANALYTIC: Level up. Does not account for current player level */
            if (level == 2) {
                var gameData = new Dictionary<string, object> {
                    { "Level", level }
                };
                Analytics.CustomEvent("Level Up", gameData);
            }

            levelup.ShowPopup(TALNETRO.Conversion.AddCommas(level));
            ShowEndGamePopup.onPopupClosed += CheckUnlockedGame;
        } else {
            ToggleInteractiveButtons(true);
        }
    }
    private void CheckUnlockedGame () {
        ShowEndGamePopup.onPopupClosed -= CheckUnlockedGame;
        ForegroundManager.Instance.CheckUnlockedGame(delegate {
            long level = Encryption.DecryptLong(kTicketKey1, kTicketKey2, PlayerProfile.Level.Number);
            if (level >= 2) {
                Kiip.saveMoment("level_1k");
            }
        });
    }

/* Leaderboard */
    public void CallLeaderBoard () {
        if (_bestScore == 0) {
            long score = 0;
            bool scoreIsRewardClaim = false;
            string gameName = string.Empty;
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                gameName = PlatformPanelManager.Instance.gameInfo.IdAsString;
            } else {
                gameName = SceneManager.Instance.gameInfo.IdAsString;
            }
            if (OfflineCache.Instance.Data.HiScores != null && OfflineCache.Instance.Data.HiScores.Count > 0) {
                if (OfflineCache.Instance.Data.HiScores.ContainsKey(gameName)) {
                    score = OfflineCache.Instance.Data.HiScores[gameName];
                }

                /* Check for any unclaimed reward */
                if (score == CheatCatchManager.Instance.GetLastSubmittedOfflineScoreForGame(gameName)) {
                    scoreIsRewardClaim = true;
                }
            }

            if (score > _score && scoreIsRewardClaim == false) {
            /* ALWAYS RELOAD */
                _countToReload = 1;

                if (leaderContent.CountLeader() == 0) {
                    loading.SetActive(true);
                    noConnection.SetActive(false);
                    proTip.SetActive(false);
                }
                
                /* Must have any leaderboard availabe */
                long submitScore = ((score == 0) ? 1 : score);
                _submittedScore = submitScore;

                if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                    NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, submitScore);
                } else {
                    NetworkCommunication.Instance.AddUserScoreLB(SceneManager.Instance.gameInfo.IdAsString, submitScore);
                }
                return;
            }
        }

        if (_score > _bestScore && (!ExclusiveConstants.MINI_GAME_HAS_LEVELS || (ExclusiveConstants.SINGLE_GAME_PLATFORM && ExclusiveConstants.MINI_GAME_HAS_LEVELS && _countToReload >=5))) {
        /* ALWAYS RELOAD */
            _countToReload = 1;

            if (leaderContent.CountLeader() == 0) {
                loading.SetActive(true);
                noConnection.SetActive(false);
                proTip.SetActive(false);
            }
            
            /* Must have any leaderboard availabe */
            long submitScore = ((_score == 0) ? 1 : _score);
            _submittedScore = submitScore;

            if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, submitScore);
            } else {
                NetworkCommunication.Instance.AddUserScoreLB(SceneManager.Instance.gameInfo.IdAsString, submitScore);
            }
        } else if (_countToReload == 0 || _countToReload >= MAX_CACHE || leaderContent.CountLeader() < 2) {
        /* INITIAL LOAD, RELOAD EVERY 10 GAMES, OR NO LEADERBOARD */
            if (_countToReload >= MAX_CACHE) {
                _countToReload = 1;
            } else {
                _countToReload += 1;
            }

            /* Must have any leaderboard availabe */
            long submitScore = ((_score == 0) ? 1 : _score);
            _submittedScore = submitScore;

            if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, submitScore);
            } else {
                NetworkCommunication.Instance.AddUserScoreLB(SceneManager.Instance.gameInfo.IdAsString, submitScore);
            }
        } else {
        /* DESTROY PREV LEADERBOARD AND RECREATE IF NEEDED */
            _countToReload += 1;

            if (NetworkCommunication.Instance.isOnline) {
            /* STILL CONNECTED SO JUST USE PREV. LEADERBOARD */
                OnLeaderSucceed(string.Empty);
            /* NO LONGER CONNECTED AND HAVE LEADERBOARD, SHOW IT */
            } else if (leaderContent.CountLeader() > 0) {
                OnLeaderFailed();
            } else {
            /* Conn check need atleast 2 uses of the SRV/API, if lost 1 let timeout */
                NetworkCommunication.Instance.CheckConnectionWithCallback(delegate {
                /* User is not connected, then reconnect and load leaderboard */
                    if (NetworkCommunication.Instance.isOnline) {
                    /* LOAD LEADERBOARD */
                        _countToReload = 1;

                        loading.SetActive(true);
                        noConnection.SetActive(false);
                        proTip.SetActive(false);

                    /* Must have any leaderboard availabe */
                        long submitScore = ((_score == 0) ? 1 : _score);
                        _submittedScore = submitScore;

                        if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                            NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, submitScore);
                        } else {
                            NetworkCommunication.Instance.AddUserScoreLB(SceneManager.Instance.gameInfo.IdAsString, submitScore);
                        }
                /* No connection */
                    } else {
                    /* SHOW NO CONNECTION */
                        OnLeaderFailed();
                    }
                }, 1f);
            }
        }
    }
    public void OnLeaderSucceed (string data) {
        _gameOverCount += 1;
        loading.SetActive(false);
        noConnection.SetActive(false);
        proTip.SetActive(false);
        leaderContent.transform.parent.gameObject.SetActive(true);
        leaderContent.transform.parent.gameObject.GetComponent<CanvasRenderer>().SetAlpha(0f);
        bool toggleEmptyContent = false;
        bool haveUser = false;
        bool userIsFb = (PlayerProfile.FbId == null || PlayerProfile.FbId == string.Empty) ? false : true;
        bool haveFbId = true;
        bool scoreIsMatch = true;
        long subScore = 0;

        if (data != string.Empty) {
            PlatformDebugConsole.Print(" *******  LEADERBOARD DATA IS " + data);
            var result = JsonConvert.DeserializeObject<List<LeaderboardScore>>(data);
            if (result.Count > 0) {
                for (int i = 0; i < result.Count; i++) {
                    if (userIsFb) {
                        if (result[i].fbId == null) {
                            haveFbId = false;
                        } else if (result[i].fbId == string.Empty) {
                            haveFbId = false;
                        }
                    }

                    if (result[i].lastName.ToLower() == PlayerProfile.LastName.ToLower ()) {
                        if (result[i].name.ToLower() == PlayerProfile.FirstName.ToLower()) {
                            toggleEmptyContent = true;
                            haveUser = true;

                            if (result[i].score < _bestScore) {
                                scoreIsMatch = false;
                            }

                            i = result.Count + 1;
                        }
                    }
                }
            }

            leaderContent.LoadItem(data);
            _havePlayer = haveUser;
            if (_havePlayer == true) {
                if (haveFbId == false || scoreIsMatch == false) {
                    _havePlayer = false;
                    toggleEmptyContent = true;
                }
            }
        } else if (leaderContent != null && leaderContent.CountLeader() >= 2) {
           leaderContent.RefreshAndUpdateContent();
            toggleEmptyContent = true;
        }
        BestScore();

        /* Check for any unclaimed reward */
        if (OfflineCache.Instance.Data.HiScores != null && OfflineCache.Instance.Data.HiScores.Count > 0) {
            string gameName = string.Empty;
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                gameName = PlatformPanelManager.Instance.gameInfo.IdAsString;
            } else {
                gameName = SceneManager.Instance.gameInfo.IdAsString;
            }
            if (OfflineCache.Instance.Data.HiScores.ContainsKey(gameName)) {
                subScore = OfflineCache.Instance.Data.HiScores[gameName];
            }
            if (subScore == _submittedScore) {
                CheatCatchManager.Instance.SetLastSubmittedOfflineScoreForGame(gameName, subScore);
            }
        }

        if (toggleEmptyContent == false && leaderContent.CountLeader() >= 2) {
            toggleEmptyContent = true;
        }
        if (leaderContent.CountLeader() < 2) {
            toggleEmptyContent = false;
        }

        if (toggleEmptyContent == false) {
         /* No leaderboard or user is not in it., so show pro tip with canvasgroup */
            proTip.SetActive(true);
            proTip.GetComponent<ProTip>().UpdateTip();
            leaderContent.transform.parent.gameObject.GetComponent<CanvasRenderer>().SetAlpha(0f);
        } else {
            leaderContent.transform.parent.gameObject.GetComponent<CanvasRenderer>().SetAlpha(1f);
        }

        if (LeaderboardContent.IS_FORCE_UPDATE) {
            LeaderboardContent.IS_FORCE_UPDATE  = false;

        /* Must have any leaderboard availabe */
            long submitScore = ((_bestScore == 0) ? 1 : _bestScore);
            _submittedScore = submitScore;

            if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, submitScore);
            } else {
                NetworkCommunication.Instance.AddUserScoreLB(SceneManager.Instance.gameInfo.IdAsString, submitScore);
            }
        }
    }
    public void OnLeaderFailed () {
        _gameOverCount += 1;

        if (leaderContent.CountLeader() > 0) {
            if (_countToReload > 1) {
            /* If stale data, show pro tip and reload next time */
                _countToReload = MAX_CACHE;

            /* Show pro tip and hide loader */
                loading.SetActive(false);
                proTip.SetActive(true);
                proTip.GetComponent<ProTip>().UpdateTip();
                leaderContent.transform.parent.gameObject.SetActive(false);
            } else {
            /* Show pro tip, hide loader and message */
                loading.SetActive(false);
                noConnection.SetActive(false);
                proTip.SetActive(true);
                proTip.GetComponent<ProTip>().UpdateTip();
                leaderContent.transform.parent.gameObject.SetActive(false);
            }
        } else {
        /* Show pro tip, hide message and loader */
            loading.SetActive(false);
            noConnection.SetActive(false);
            proTip.SetActive(true);
            proTip.GetComponent<ProTip>().UpdateTip();
            leaderContent.transform.parent.gameObject.SetActive(false);
        }

        BestScore();
    }

/* Utility */
    private void BestScore () {
    /* Check local data and Obtain best score */
        long localBestScore = 0;
        string gameName = string.Empty;
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
            gameName = PlatformPanelManager.Instance.gameInfo.IdAsString;
        } else {
            gameName = SceneManager.Instance.gameInfo.IdAsString;
        }

        if (OfflineCache.Instance.Data.HiScores != null && OfflineCache.Instance.Data.HiScores.Count > 0) {
            if (OfflineCache.Instance.Data.HiScores.ContainsKey(gameName)) {
                localBestScore = OfflineCache.Instance.Data.HiScores[gameName];
            }
        } else {
            OfflineCache.Instance.Data.HiScores = new Dictionary<string, long>();
        }
        long finalBestScore = ((leaderContent.GetBestScore() > localBestScore) ? leaderContent.GetBestScore() : localBestScore);

        if (PlayerPrefs.GetString ("BigTimeGuestID", string.Empty) == string.Empty) {
            if (finalBestScore > 0) {
                if (finalBestScore < _score) {
                    finalBestScore = _score;
                }
                bestScoreText.text = Conversion.AddCommas (finalBestScore);
            } else {
                finalBestScore = 0;
                if (_score > 0) {
                    bestScoreText.text = Conversion.AddCommas (_score);
                } else {
                    bestScoreText.text = "0";
                }
            }
        } else {
            finalBestScore = 0;
            bestScoreText.text = "--";
        }
        _bestScore = finalBestScore;

        OfflineCache.Instance.Data.HiScores[gameName] = _bestScore;
        OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
    }

    public void UpdateBestScore () {
        if (_isFirstTimeTutorial == false && Constants.IS_FIRST_TIME_TUTORIAL) {
            ForegroundManager.Instance.OpenFirstTutorial(TUTORIAL_MASK.TICKET, ROBOT_POS.BOTTOM_RIGHT, delegate {
                ForegroundManager.Instance.OpenFirstTutorial(TUTORIAL_MASK.POT, ROBOT_POS.BOTTOM_LEFT, delegate {
                    StartCoroutine(WaitForSubmitScore());
                });
            });
        } else {
            StartCoroutine(WaitForSubmitScore());
        }
    }
    IEnumerator WaitForSubmitScore () {
        while (scoreBoard.CharacterBonusTicket <= -1) {
            yield return new WaitForEndOfFrame();
        }

        /* Add all character bonus event first, then send then stored score */
        for (int i = 0; i < scoreBoard.CharacterBonusTicket; i++) {
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                ScoreManager.Instance.QueueCredit(PlatformPanelManager.Instance.gameInfo.CharacterBonusEvent, false, false);
            } else {
                ScoreManager.Instance.QueueCredit(SceneManager.Instance.gameInfo.CharacterBonusEvent, false, false);
            }
        }
        ScoreManager.Instance.SubmitQueue ();
    }

    private void ToggleInteractiveButtons (bool isEnable) {
        homeButton.gameObject.SetActive(isEnable);
        restartButton.gameObject.SetActive(isEnable);
        freeStuffButton.gameObject.SetActive(isEnable);
        freeButton.gameObject.SetActive(isEnable);
        shareButton.gameObject.SetActive(isEnable);

        if (!isEnable) {
            levelSelectButton.gameObject.SetActive(isEnable);
            retryLevelButton.gameObject.SetActive(isEnable);
            nextLevelButton.gameObject.SetActive(isEnable);
        } else if (ExclusiveConstants.SINGLE_GAME_PLATFORM && ExclusiveConstants.MINI_GAME_HAS_LEVELS){
            levelSelectButton.gameObject.SetActive(isEnable);
            retryLevelButton.gameObject.SetActive(isEnable);
            nextLevelButton.gameObject.SetActive(isEnable);

            homeButton.gameObject.SetActive(!isEnable);
            restartButton.gameObject.SetActive(!isEnable);
            freeStuffButton.gameObject.SetActive(!isEnable);
        }

        if (isEnable) {
#if UNITY_IOS || UNITY_ANDROID
            Handheld.StopActivityIndicator ();
#endif
            if (!_isFirstTimeTutorial) {
                _isFirstTimeTutorial = true;
            }
        }
    }

/* From IPanel */
	public  override  void  Init () {
        base.Init ();
		_panelType           = PANEL.GAMEOVER;
		_openParameterId     = Animator.StringToHash   ("Open");
		_isShowStripPanel    = true;
		_countToReload       = 0;
	}

/* From Panel */
	public  override  void  FadeIn () {
        if(overlay != null) {
            overlay.gameObject.SetActive (true);
		    overlay.SetBool              (_openParameterId, true);     
        }
	}
	public  override  void  FadeOut () {
		if (_isFadeOut && overlay.gameObject.activeSelf && overlay != null) {
			overlay.SetBool(_openParameterId, false);
			StartCoroutine(WaitForClose());
		}
	}
	private IEnumerator WaitForClose () {
		bool closedStateReached = false;
		bool wantToClose        = true;
		while (!closedStateReached && wantToClose) {
			if (!overlay.IsInTransition(0))
				closedStateReached = overlay.GetCurrentAnimatorStateInfo(0).IsName("Closed");

			wantToClose = !overlay.GetBool(_openParameterId);
			yield return new WaitForEndOfFrame();
		}
		if (wantToClose)
			overlay.gameObject.SetActive(false);
	}

	// From Panel
    protected override void UpdateConnection() {
        ForegroundManager.Instance.HideLoader();
        if (_isConnect && PlayerProfile.Name != null && PlayerProfile.Name != string.Empty) {
            _submittedScore = 1;
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
                NetworkCommunication.Instance.AddUserScoreLB(PlatformPanelManager.Instance.gameInfo.IdAsString, 1);
            } else {
                NetworkCommunication.Instance.AddUserScoreLB(SceneManager.Instance.gameInfo.IdAsString, 1);
            }
            UpdateBestScore();
        }
    }
    public  override  void  OnPanelReady () {
        base.OnPanelReady();

    /* Update best score if not from coming back */
    	if (PanelManager.Instance.lastType != PANEL.FREE_STUFF) {
	    	if (_score > 0 && _bestScore > 0) {
	    	/* Best score from leaderboard, but is not current user */
	    		if (_score > _bestScore) {
		    		bestScoreText.text = Conversion.AddCommas(_score);
	    		}
	    	} else if (_bestScore > 0) {
	    	/* No score, but have best from leaderboard */
	    		bestScoreText.text = Conversion.AddCommas(_bestScore);
	    	} else {
	    	/* No best score */
	    		bestScoreText.text = "--";
	    	}

	    	AdMediator.Instance.ShowAds (true, true);
    	} else {
    		scoreBoard.PlayLastTotalScore();
    		ToggleInteractiveButtons(true);

    	/* Check if leaderboard unlock */
	    	if (leaderContent.CountLeader() >= 2) {
	    	/* Leaderboard should reload, rendercanvas the view */
	    		loading.SetActive(false);
	    		proTip.SetActive(false);
	    		leaderContent.transform.parent.gameObject.SetActive(true);
	    		leaderContent.transform.parent.gameObject.GetComponent<CanvasRenderer>().SetAlpha(1f);
	    	} else {
	    	/* Hide leaderboard and loader, show pro tip */
	    		loading.SetActive(false);
	    		proTip.SetActive(true);
	    		leaderContent.transform.parent.gameObject.GetComponent<CanvasRenderer>().SetAlpha(0f);
	        }
		}
    }

    /* BUTTONS */
    public  override  void  AddListeners () {
    	base.AddListeners();
    	homeButton.onClick.AddListener(ClickHome);
    	if (ExclusiveConstants.SINGLE_GAME_PLATFORM && ExclusiveConstants.MINI_GAME_HAS_LEVELS) {
	    	levelSelectButton.onClick.AddListener(ClickLevelList);
	    	retryLevelButton.onClick.AddListener(ClickRetryLevel);
	    	nextLevelButton.onClick.AddListener(ClickNextLevel);
    	}
    	if (_isFirstTimeTutorial == false) {
    		if (Constants.IS_FIRST_TIME_TUTORIAL == false) {
    			restartButton.interactable   = true;
    			freeStuffButton.interactable = true;
    			freeButton.interactable      = true;
    			shareButton.interactable     = true;

    			restartButton.onClick.AddListener   (ClickRestart);
    			freeStuffButton.onClick.AddListener (ClickFreeStuff);
    			freeButton.onClick.AddListener      (ClickFreeStuff);
    			shareButton.onClick.AddListener     (ClickShare);

    			_isFirstTimeTutorial = true;
    		} else {		            // restart button only
    			restartButton.interactable   =  true;
    			freeStuffButton.interactable =  false;
    			freeButton.interactable      =  false;
    			shareButton.interactable     =  false;

    			restartButton.onClick.AddListener   (ClickRestart);

    			_isFirstTimeTutorial = false;
    		}
    	} else {
    		if (Constants.IS_FIRST_TIME_TUTORIAL == false) {
    			restartButton.interactable   = true;
    			freeStuffButton.interactable = true;
    			freeButton.interactable      = true;
    			shareButton.interactable     = true;

    			restartButton.onClick.AddListener(ClickRestart);
    			freeStuffButton.onClick.AddListener(ClickFreeStuff);
    			freeButton.onClick.AddListener(ClickFreeStuff);
    			shareButton.onClick.AddListener(ClickShare);
    		} else {		            // restart button only
    			restartButton.interactable   =  true;
    			freeStuffButton.interactable =  false;
    			freeButton.interactable      =  false;
    			shareButton.interactable     =  false;

    			restartButton.onClick.AddListener(ClickRestart);
    		}
    	}
    }
    public  override  void  RemoveListeners () {
    	homeButton.onClick.RemoveAllListeners();
    	restartButton.onClick.RemoveAllListeners();
    	freeStuffButton.onClick.RemoveAllListeners();
    	freeButton.onClick.RemoveAllListeners();
    	shareButton.onClick.RemoveAllListeners();
    	levelSelectButton.onClick.RemoveAllListeners();
    	retryLevelButton.onClick.RemoveAllListeners();
    	nextLevelButton.onClick.RemoveAllListeners();
    }

/* Utility */
	private void ClickShare () {
		ForegroundManager.Instance.PlayTouchEffectForwardSound();

    	_isFadeOut = false;
		string name = string.Empty;
		if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
			name = System.Text.RegularExpressions.Regex.Replace(PlatformPanelManager.Instance.gameInfo.GameName, @"((?<=\p{Ll})\p{Lu})|((?!\A)\p{Lu}(?>\p{Ll}))", " $0");
		} else {
			name = System.Text.RegularExpressions.Regex.Replace(SceneManager.Instance.gameInfo.GameName, @"((?<=\p{Ll})\p{Lu})|((?!\A)\p{Lu}(?>\p{Ll}))", " $0");
		}

		var strMessage = "I just scored " + _score + " in " + name + " playing Big Time. Only App where you can win cash playing free games.";

        /* FBManager */
        FacebookManager.Instance.ShareUsOnFacebook("https://cdn.example/s/img/game_BT.jpg", 
												   strMessage, 
												   "Big Time - Play. Earn. Win!", 
												   "https://cdn.example/wgw/rO");
		/* ANALYTIC: Player share game score */
        if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
            var analyticsGameData = new Dictionary<string, object> {
                { "Game Name", PlatformPanelManager.Instance.gameInfo.IdAsString }
            };
            Analytics.CustomEvent("Shared Score", analyticsGameData);
        } else {
            var analyticsGameData = new Dictionary<string, object> {
                { "Game Name", SceneManager.Instance.gameInfo.IdAsString }
            };
            Analytics.CustomEvent("Shared Score", analyticsGameData);
        }
	}
	private void ClickHome () {
	/* Stop loader if coming from back out of FBClientController */
        Handheld.StopActivityIndicator ();

    	AdMediator.Instance.DestroyBanner (true);

		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		ScoreManager.Instance.ResetQueueCredit();
		scoreBoard.ResetHighScore();

		_isFadeOut = true;
		Constants.SHOW_INVITE += 1;
		ForegroundManager.Instance.ingameUI.ResetTicket(false);

	/* Toggling in-game boosters back to favor ticket meter */
		ForegroundManager.Instance.ingameUI.ToggleBoosterParticle (false);
		ForegroundManager.Instance.ingameUI.RemoveBooseterParticle ();

		if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
			PlatformPanelManager.Instance.QuitGame();
			PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		} else {
			SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
		}
	}
	private void ClickRestart () {
	/* Stop loader if coming from back out of FBClientController */
        Handheld.StopActivityIndicator ();

    	AdMediator.Instance.DestroyBanner (false);
		ScoreManager.Instance.ResetQueueCredit();
		scoreBoard.ResetHighScore();

		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		_isFadeOut = true;
		ForegroundManager.Instance.ingameUI.ResetTicket(true);

		PanelManager.Instance.CloseCurrentPanel(delegate {
			if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
				PlatformPanelManager.Instance.Restart();
			} else {
				SceneManager.Instance.Restart();
			}
		});
	}
	private void ClickFreeStuff () {
	/* Stop loader if coming from back out of FBClientController */
        Handheld.StopActivityIndicator ();

		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		_isFadeOut = false;
		PanelManager.Instance.OpenPanel(PANEL.FREE_STUFF);
	}

	// LEVELS
	private void ClickLevelList () {
	/* Stop loader if coming from back out of FBClientController */
        Handheld.StopActivityIndicator ();

    	AdMediator.Instance.DestroyBanner (true);

		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		ScoreManager.Instance.ResetQueueCredit();
		scoreBoard.ResetHighScore();

		_isFadeOut = true;
		Constants.SHOW_INVITE += 1;
		ForegroundManager.Instance.ingameUI.ResetTicket(false);

	/* Toggling in-game boosters back to favor ticket meter */
		ForegroundManager.Instance.ingameUI.ToggleBoosterParticle (false);
		ForegroundManager.Instance.ingameUI.RemoveBooseterParticle ();

		PanelManager.Instance.CloseCurrentPanel(delegate {
			if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
				PlatformPanelManager.Instance.ShowLevelScreen();
			} 
		});
	}
	private void ClickRetryLevel () {
	/* Stop loader if coming from back out of FBClientController */
        Handheld.StopActivityIndicator ();

    	AdMediator.Instance.DestroyBanner (false);
		ScoreManager.Instance.ResetQueueCredit();
		scoreBoard.ResetHighScore();

		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		_isFadeOut = true;
		ForegroundManager.Instance.ingameUI.ResetTicket(true);

		PanelManager.Instance.CloseCurrentPanel(delegate {
			if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
				PlatformPanelManager.Instance.RetryLevel();
			}
		});
	}
	private void ClickNextLevel () {
	/* Stop loader if coming from back out of FBClientController */
        Handheld.StopActivityIndicator ();

    	AdMediator.Instance.DestroyBanner (false);
		ScoreManager.Instance.ResetQueueCredit();
		scoreBoard.ResetHighScore();

		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		_isFadeOut = true;
		ForegroundManager.Instance.ingameUI.ResetTicket(true);

		PanelManager.Instance.CloseCurrentPanel(delegate {
			if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
				PlatformPanelManager.Instance.NextLevel();
			}
		});
	}

/* Kiip callbacks */
	private void sessionFailedToStartEvent (string param) {
		UnityEngine.Debug.Log("sessionFailedToStartEvent: " + param);
		ToggleInteractiveButtons(true);
	}
	private void sessionStartedEvent() {
		PlatformDebugConsole.Print("sessionStartedEvent");
	}
	private void onSaveMomentFailedEvent (string param) {
		PlatformDebugConsole.Print("onSaveMomentFailedEvent: " + param);
		ToggleInteractiveButtons(true);
	}
	private void onSaveMomentFinishedEvent (bool hasReward) {
		UnityEngine.Debug.Log("onSaveMomentFinishedEvent ---- " + hasReward);

		if (hasReward == true)  {
			Kiip.showPoptart();
		} else {
			ToggleInteractiveButtons(true);
		}
	}

	private void onContentEvent(Kiip.Content content) {
		UnityEngine.Debug.Log("onContentEvent = " + content);

		_ticket = Encryption.Encrypt(Gameover.kKey1, Gameover.kKey2, content.quantity);
	}

	private void onShowNotificationEvent () {
		PlatformDebugConsole.Print("Kiip Gameover onShowNotificationEvent");
	}
	private void onClickNotificationEvent () {
		PlatformDebugConsole.Print("Kiip Gameover onClickNotificationEvent");
	}
	private void onDismissNotificationEvent () {
		PlatformDebugConsole.Print("Kiip Gameover onDismissNotificationEvent");
	}

	private void onShowModalEvent () {
		PlatformDebugConsole.Print("Kiip Gameover onShowModalEvent");
	}
	private void onDismissModalEvent () {
		PlatformDebugConsole.Print("Kiip Gameover onDismissModalEvent");
	}

	private void onShowPoptartEvent () {
		PlatformDebugConsole.Print("Kiip Gameover onShowPoptartEvent");
	}
	private void onDismissPoptartEvent () {
		PlatformDebugConsole.Print("Kiip Gameover onDismissPoptartEvent");

		if (string.IsNullOrEmpty(_ticket) == false) {
			int tickets = Encryption.DecryptInt(Gameover.kKey1, Gameover.kKey2, _ticket);
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.TICKET_EARNED, Constants.GetSpecialInfo( "watched_video" ), new long[] {tickets}, new string[] {Conversion.AddCommas (tickets)}, delegate (string type) {
				ScoreManager.Instance.AddCredit ("Rewards", "rewards", tickets, 0);
				ToggleInteractiveButtons(true);
			}, null, TextAnchor.UpperCenter, BUTTON_NUM.ONE);
		} else {
			ToggleInteractiveButtons(true);
		}
	}

	private void onVideoShowEvent () {
		PlatformDebugConsole.Print("Kiip Gameover onVideoShowEvent");
	}
	private void onVideoDismissEvent () {
		PlatformDebugConsole.Print("Kiip Gameover onVideoDismissEvent");
	}
}
