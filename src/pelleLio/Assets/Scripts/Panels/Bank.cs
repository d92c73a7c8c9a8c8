/*
 * Lets the player move draw-point tickets between their balance and a bank, in fixed amounts of
 * 100, 1,000 or 10,000. Choosing Deposit or Withdraw colours and enables the three amount buttons.
 * An amount click checks the relevant balance, then asks NetworkCommunication to deposit or
 * withdraw, first running a connection check if it is offline. The server's answer arrives through
 * the OnBankDeposit and OnBankWithdraw events, which are subscribed only while the panel is
 * enabled. On success, a ticket-flight animation runs and its callback updates the encrypted
 * DrawPoints, the bank display and the offline cache, while _isClicked blocks further amount
 * clicks until FinishClick runs.
 */
using UnityEngine;
using TALNETRO;
using SmartLocalization;
using UnityEngine.UI;

public class Bank : Panel {
	const string KEY = "<encryption-key>";
	const string IV = "<encryption-iv>";
	/// <summary>
	/// Passed to OfflineCache.Save after each successful deposit or withdrawal.
	/// </summary>
	const string CACHE_FILENAME = "bigtime-offline";

	public Transform ticketPosition;
	public Button BackButton, Deposit, Withdraw, N100, N1K, N10K;
	public Color DepositColor = Color.white, WithdrawColor = Color.white, DefaultColor = Color.white;

	public BankProgress BankContent;

	/// <summary>
	/// Images taken from the three amount buttons so EnableAmountButtons can recolour them.
	/// </summary>
	Image _n100, _n1K, _n10K;
	/// <summary>
	/// _isWithdraw picks the direction of the next amount click. _isClicked stays true from an
	/// accepted amount click until FinishClick, so a second request cannot start while one is
	/// pending.
	/// </summary>
	bool _isWithdraw, _isClicked;
	Camera _uiCamera;
	/// <summary>
	/// Encrypted balance checked by the last amount click: bank tickets for a withdrawal, draw
	/// points for a deposit.
	/// </summary>
	string _lastTicket;
	/// <summary>
	/// Encrypted amount of the pending transaction; both event handlers decrypt it, so it must not
	/// change between the request and the reply.
	/// </summary>
	string _amount;

	void OnEnable() {
		// Reset to an encrypted zero each time the panel is shown.
		_amount = Encryption.Encrypt(KEY, IV, 0);

		if(_n100 == null) {
			_n100 = N100.GetComponent<Image>();
		}

		if (_n1K == null) {
			_n1K = N1K.GetComponent<Image>();
		}

		if (_n10K == null) {
			_n10K = N10K.GetComponent<Image>();
		}

		if (_uiCamera == null) {
			// The camera is looked up by path only once; it turns ticketPosition into a screen
			// point for the flight animations.
			GameObject canvas = GameObject.Find("Midground/MidgroundCamera");

			if(canvas != null) {
				_uiCamera = canvas.GetComponent<Camera>();
			}
		}

		// The amount buttons stay off until Deposit or Withdraw is chosen.
		EnableAmountButtons(false);

        // Removed again in OnDisable, so replies reach only an active panel and the handlers are
        // never added twice.
        NetworkCommunication.OnBankDeposit += OnBankDeposit;
        NetworkCommunication.OnBankWithdraw += OnBankWithdraw;
    }

	void OnDisable() {
		NetworkCommunication.OnBankDeposit -= OnBankDeposit;
		NetworkCommunication.OnBankWithdraw -= OnBankWithdraw;
	}

	/// <summary>
	/// On success the ticket flies into the bank, and after the animation the deposit is
	/// subtracted: with 5,000 draw points and a 1,000 deposit, the strip shows -1,000 and
	/// DrawPoints becomes an encrypted 4,000. On failure only the buttons are unlocked.
	/// </summary>
	void OnBankDeposit(bool success) {
		if(success) {
			Vector3 start = _uiCamera.WorldToScreenPoint(ticketPosition.position);

			ForegroundManager.Instance.PlayFlyTicketToBank(start, ()=>{
				long amount = Encryption.DecryptLong(KEY, IV, PlayerProfile.DrawPoints);
				long depositValue = Encryption.DecryptLong(KEY, IV, _amount);
				ForegroundManager.Instance.stripPanel.AddVisualTicketDisplayNoParticle(-depositValue, ignoreBoosters: true);
				BankContent.UpdateBankTickets(true, _amount, false);

				long v = amount - depositValue;
				PlayerProfile.DrawPoints = Encryption.Encrypt(KEY, IV, v);
				// The new balance is copied into the offline cache and saved.
				OfflineCache.Instance.Data.DrawPoints = PlayerProfile.DrawPoints;
				OfflineCache.Instance.Save(CACHE_FILENAME);

				FinishClick();
			});
		} else {
			FinishClick();
		}
	}

	/// <summary>
	/// Mirrors OnBankDeposit: the ticket flies to the strip bar and the amount is added, so 4,000
	/// draw points plus a 1,000 withdrawal gives 5,000.
	/// </summary>
	void OnBankWithdraw(bool success) {
		if(success) {
			Vector3 start = _uiCamera.WorldToScreenPoint(ticketPosition.position);			

			ForegroundManager.Instance.PlayFlyTicketToStripBar(new Vector3[]{start}, ()=>{
				long amount = Encryption.DecryptLong(KEY, IV, PlayerProfile.DrawPoints);
				long withdrawValue = Encryption.DecryptLong(KEY, IV, _amount);
				ForegroundManager.Instance.stripPanel.AddVisualTicketDisplay(withdrawValue, ignoreBoosters: true);
				BankContent.UpdateBankTickets(false, _amount, true);

				long v = amount + withdrawValue;
				PlayerProfile.DrawPoints = Encryption.Encrypt(KEY, IV, v);
				OfflineCache.Instance.Data.DrawPoints = PlayerProfile.DrawPoints;
				OfflineCache.Instance.Save(CACHE_FILENAME);

				FinishClick();
			});
        } else {
			FinishClick();
		}
	}

	public override void Init() {
		base.Init();
		_panelType = PANEL.BANK;
		_isShowStripPanel = true;
	}

	public override void OnPanelReady() {
		base.OnPanelReady();
		
		// Refreshes the bank display with an encrypted zero amount each time the panel becomes
		// ready.
		BankContent.UpdateBankTickets(false, Encryption.Encrypt(KEY, IV, 0), false);
	}

	public override void AddListeners() {
		base.AddListeners();

		BackButton.onClick.AddListener(ClickBackButton);
		
		Deposit.onClick.AddListener(ClickDeposit);
		Withdraw.onClick.AddListener(ClickWithdraw);

		N100.onClick.AddListener(ClickSendingData100);
		N1K.onClick.AddListener(ClickSendingData1K);
		N10K.onClick.AddListener(ClickSendingData10K);
	}

	public override void RemoveListeners() {
		BackButton.onClick.RemoveAllListeners();
		
		Deposit.onClick.RemoveAllListeners();
		Withdraw.onClick.RemoveAllListeners();

		N100.onClick.RemoveAllListeners();
		N1K.onClick.RemoveAllListeners();
		N10K.onClick.RemoveAllListeners();
	}

	/// <summary>
	/// Turning off resets all three buttons to DefaultColor. Turning on plays a sound and uses
	/// WithdrawColor or DepositColor by _isWithdraw. This toggles the Button components' enabled
	/// state, separate from the interactable lock used during a request.
	/// </summary>
	void EnableAmountButtons(bool isEnable) {
		if(isEnable == false) {
			_n100.color = DefaultColor;
			_n1K.color = DefaultColor;
			_n10K.color = DefaultColor;
		} else {
			ForegroundManager.Instance.PlayTouchEffectForwardSound();

			if(_isWithdraw) {
				_n100.color = WithdrawColor;
				_n1K.color = WithdrawColor;
				_n10K.color = WithdrawColor;
			} else {
				_n100.color = DepositColor;
				_n1K.color = DepositColor;
				_n10K.color= DepositColor;
			}
		}

		N100.enabled = isEnable;
		N1K.enabled = isEnable;
		N10K.enabled = isEnable;
	}

	void ClickBackButton() {
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();

		BankContent.HideTickets();
		OpenPanel(PANEL.GAME_SELECTION);
	}

	void ClickDeposit() {
		_isWithdraw = false;
		EnableAmountButtons(true);
	}

	void ClickWithdraw() {
		_isWithdraw = true;
		EnableAmountButtons(true);
	}

	void ClickSendingData100() {
		ClickSendingData(Encryption.Encrypt(KEY, IV, 100));
	}

	void ClickSendingData1K() {
		ClickSendingData(Encryption.Encrypt(KEY, IV, 1000));
	}

	void ClickSendingData10K() {
		ClickSendingData(Encryption.Encrypt(KEY, IV, 10000));
	}

	/// <summary>
	/// Does nothing but show an info popup inside the skipped-transaction window, and ignores
	/// clicks while _isClicked is set. Otherwise it locks the buttons and checks the source
	/// balance. A zero balance shows a popup. An amount above the balance is clamped for a
	/// withdrawal but refused for a deposit. Every path that sends no request ends in FinishClick
	/// when its popup closes.
	/// </summary>
	void ClickSendingData(string amount) {
        if(ForegroundManager.Instance.SkipTransactions())
        {
            ForegroundManager.Instance.OpenPopup1Btn(POPUP.TICKET_EARNED, "The bank is offline for 15 minutes around the draw time. All will be up and running again soon. Good luck tonight!", "Info", "Ok", null);
        }
        else if (_isClicked == false) {
            ForegroundManager.Instance.PlayTouchEffectForwardSound();
			_amount = amount;

			// Locked until FinishClick, which runs after the server reply or after a popup closes.
			N100.interactable = false;
			N1K.interactable = false;
			N10K.interactable = false;

			_isClicked = true;

			if(_isWithdraw) {
				_lastTicket = PlayerProfile.BankTickets;
			} else {
				_lastTicket = PlayerProfile.DrawPoints;
			}

			long checkValue = Encryption.DecryptLong(KEY, IV, _lastTicket);

			// Nothing to move: a popup explains this, and closing it unlocks the buttons.
			if(checkValue == 0) {
				if(_isWithdraw) {
					string label_nonticket = LanguageManager.Instance.GetTextValue("TALNETRO.Text.NoTicketInBank");
					ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, label_nonticket, "Info", "Ok", (obj) => {
						FinishClick();
					});
				} else {
					string label_notEnougheticket = LanguageManager.Instance.GetTextValue("TALNETRO.Text.NotEnoughTicketInBank");
					ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, label_notEnougheticket, "Info", "Ok", (obj) => {
						FinishClick();
					});
				}
			} else {
				long depositValue = Encryption.DecryptLong(KEY, IV, _amount);

				// Example: with 350 tickets in the bank, a 1,000 withdrawal is cut to 350 and
				// sent, while a 1,000 deposit with 350 draw points is refused.
				if(depositValue > checkValue) {
					if (_isWithdraw) {
                        _amount = Encryption.Encrypt(KEY, IV, checkValue);
						
						if(NetworkCommunication.Instance.isOnline) {
							NetworkCommunication.Instance.WithDrawBank(_amount);
						} else {
							// When offline, a connection check runs with a 1f argument; its
							// callback sends the request if a connection now exists, else shows a
							// no-internet popup whose close unlocks the buttons.
							NetworkCommunication.Instance.CheckConnectionWithCallback(()=>{
								if(NetworkCommunication.Instance.isOnline) {
									NetworkCommunication.Instance.WithDrawBank(_amount);
								} else {
									ForegroundManager.Instance.OpenPopupSpecial(
										POPUP.NO_INTERNET,
										Constants.GetSpecialInfo("no_internet"),
										null, null,
										(type)=>{
											FinishClick();
										}
									);
								}
							}, 1f);
						}
					} else {
						string label_notEnougheticket = LanguageManager.Instance.GetTextValue("TALNETRO.Text.NotEnoughTicketInBank");
						ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, label_notEnougheticket, "Info", "Ok", (obj) => {
							FinishClick();
						});
					}
				} else {
					if(_isWithdraw) {
						if(NetworkCommunication.Instance.isOnline) {
							NetworkCommunication.Instance.WithDrawBank(_amount);
						} else {
							NetworkCommunication.Instance.CheckConnectionWithCallback(()=>{
								if(NetworkCommunication.Instance.isOnline) {
									NetworkCommunication.Instance.WithDrawBank(_amount);
								} else {
									ForegroundManager.Instance.OpenPopupSpecial(
										POPUP.NO_INTERNET,
										Constants.GetSpecialInfo("no_internet"),
										null, null,
										(type)=>{
											FinishClick();
										}
									);
								}
							}, 1f);
						}
					} else {
						if(NetworkCommunication.Instance.isOnline) {
							NetworkCommunication.Instance.DepositBank(_amount);
						} else {
							NetworkCommunication.Instance.CheckConnectionWithCallback(()=>{
								if(NetworkCommunication.Instance.isOnline) {
									NetworkCommunication.Instance.DepositBank(_amount);
								} else {
									ForegroundManager.Instance.OpenPopupSpecial(
										POPUP.NO_INTERNET,
										Constants.GetSpecialInfo("no_internet"),
										null, null,
										(type)=>{
											FinishClick();
										}
									);
								}
							}, 1f);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the lock and makes the amount buttons clickable again.
	/// </summary>
	void FinishClick() {
		_isClicked = false;
		N100.interactable = true;
		N1K.interactable = true;
		N10K.interactable = true;
	}
}
