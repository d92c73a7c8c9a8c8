/*
 * Shows one winner entry from Constants.CURRENT_TALNETRO: picture, optional flag, likes, tickets,
 * time since the draw, prize and blurb. Awake caches the localized text components that
 * UpdateLike, UpdateTickets and CheckTime write to, and OnEnable fills the panel only when an
 * entry is set. A double click on the picture records a like at most once per winner id on this
 * device, tracked in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

/// The UI in winner page.
public class WinnerPanel : Panel
{
	private const string DATE_KEY = "TALNETRO.Main.WINNER.";
	/// <summary>
	/// IMAGE_WH is the length the picture's shorter side is scaled to; MAX_RECT is the blurb height
	/// above which vertical scrolling is turned on.
	/// </summary>
	private const float IMAGE_WH = 440f;
	private const float MAX_RECT = 90f;
	
	public Button backButton;
	public Image image;
	public Image flag;
	public Animator heart;
	
	public Text ticketEntered;
	public Text time;
	public Text like;
	public Text prize;
	public Scrollbar blurbScorllBar;
	public ScrollRect blurbScorllRect;
	public Text blurb;
	
	private LocalizedTextUI _likeText;
	private LocalizedTextUI _ticketText;
	private LocalizedTextUI _timeText;
	
	public DoubleClickButton imageButton;
	
	private void Awake()
	{
		_likeText = like.GetComponent<LocalizedTextUI>();
		_ticketText = ticketEntered.GetComponent<LocalizedTextUI>();
		_timeText = time.GetComponent<LocalizedTextUI>();
	}
	
	private void OnEnable()
	{
		OnEnabled();
		
		if (Constants.CURRENT_TALNETRO != null)
		{
			//Update image size
			float w = Constants.CURRENT_TALNETRO.Picture.texture.width;
			float h = Constants.CURRENT_TALNETRO.Picture.texture.height;
			float t;
			
			// The factor comes from the shorter side so it becomes 440 and the other side keeps
			// the aspect ratio: 880x660 gives t = 440/660 ≈ 0.667 and a size of about 587x440,
			// while 300x600 gives t ≈ 1.467 and 440x880.
			if (w < h)
			{
				t = IMAGE_WH / w;
			}
			else
			{
				t = IMAGE_WH / h;
			}
			
			w *= t;
			h *= t;
			
			image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w);
			image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h);
			
			//Update panel
			image.sprite = Constants.CURRENT_TALNETRO.Picture;
			if (Constants.CURRENT_TALNETRO.Flag != null)
			{
				flag.sprite = Constants.CURRENT_TALNETRO.Flag;
				flag.gameObject.SetActive(true);
			}
			else
			{
				flag.gameObject.SetActive(false);
			}
			UpdateLike(Constants.CURRENT_TALNETRO.NumLikes);
			UpdateTickets((int)Constants.CURRENT_TALNETRO.Tickets);
			CheckTime(Constants.CURRENT_TALNETRO.DrawTime);
			prize.text = "$" + Conversion.AddCommas(Constants.CURRENT_TALNETRO.Prize);
			blurb.text = Constants.CURRENT_TALNETRO.Blurb;
			// The blurb is sized to its preferred height so the scroll content matches the text,
			// and the scrollbar value is set to 1 in both branches so each opening starts at the
			// same end.
			blurb.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, blurb.preferredHeight);
			if (blurb.preferredHeight > MAX_RECT)
			{
				blurbScorllBar.value = 1;
				blurbScorllRect.vertical = true;
				blurbScorllBar.gameObject.SetActive(true);
			}
			else
			{
				blurbScorllBar.value = 1;
				blurbScorllRect.vertical = false;
				blurbScorllBar.gameObject.SetActive(false);
			}
		}
	}
	
	private void UpdateTickets(int tickets)
	{
		_ticketText.ReplaceWithNumber(false, tickets, null);
	}
	
	private void UpdateLike(int likes)
	{
		_likeText.ReplaceWithNumber(true, likes, null);
	}
	
	private void CheckTime(System.DateTime date)
	{
		// Days are counted against UtcNow, so DrawTime is read as UTC; integer division truncates,
		// so 45 days gives 1 Month, 10 days gives 1 Week, 3 days gives 3 Day and under one day
		// gives 0 Day.
		System.TimeSpan t = System.DateTime.UtcNow - date;
		int count = 0;
		string key = DATE_KEY;
		
		if (t.Days >= 30)
		{
			count = t.Days/30;
			key += "Month";
		}
		else if (t.Days >= 7)
		{
			count = t.Days/7;
			key += "Week";
		}
		else
		{
			count = t.Days;
			key += "Day";
		}
		
		_timeText.UpdateKeyAndReplaceNumber(true, key, count);
	}
	
	#region Public Method
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init()
	{
		base.Init();
		
		_panelType = PANEL.WINNER;
		
		_isShowStripPanel = true;
	}
	
	/// <summary>
	/// Called when panel is fully opened.
	/// </summary>
	public override void OnPanelReady()
	{
		base.OnPanelReady();
		
		// The double-click button is initialised only once the panel is fully opened.
		imageButton.Init();
	}
	#endregion
	
	#region Connections
	/// <summary>
	/// Adds any listener related to this panel.
	/// </summary>
	public override void AddListeners()
	{
		base.AddListeners();
		
		backButton.onClick.AddListener(ClickBack);
		if (imageButton != null)
		{
			imageButton.onDoubleClick += OnDoubleClick;
		}
	}
	
	/// <summary>
	/// Removes all listeners related to this panel.
	/// </summary>
	public override void RemoveListeners()
	{
		backButton.onClick.RemoveAllListeners();
		if (imageButton != null)
		{
			imageButton.onDoubleClick -= OnDoubleClick;
		}
	}
	
	/// <summary>
	/// Called when the connection state changes.
	/// </summary>
	protected override void UpdateConnection()
	{
	}
	#endregion
	
	#region Actions
	private void OnDoubleClick()
	{
		string likeKey = "BigTimeLikeTALNETRO" + Constants.CURRENT_TALNETRO.WinnerId;
		// The PlayerPrefs key is per WinnerId, and any stored value other than 0 counts as already
		// liked.
		bool isLike = PlayerPrefs.GetInt(likeKey, 0) == 0 ? false : true;
		if (!isLike)
		{
			heart.Play("Open");
			NetworkCommunication.Instance.LikeWinner(Constants.CURRENT_TALNETRO.WinnerId, Constants.CURRENT_TALNETRO.WinnerUserId, Constants.CURRENT_TALNETRO_PAGE);
			// The local count is raised and shown right away, without waiting for a reply to
			// LikeWinner.
			Constants.CURRENT_TALNETRO.NumLikes++;
			UpdateLike(Constants.CURRENT_TALNETRO.NumLikes);
			// TimeManager receives the heart animator, its Closed state name and DisabledHeart,
			// which clears isTrigger on the image button.
			TimeManager.Instance.AnimatorDelayed(heart, "Closed", DisabledHeart, true);
			PlayerPrefs.SetInt(likeKey, 1);
		}
	}
	
	private void DisabledHeart()
	{
		imageButton.isTrigger = false;
	}
	
	private void ClickBack()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();
		
		PanelManager.Instance.OpenPanel(PANEL.WINNERS);
	}
	#endregion
}
