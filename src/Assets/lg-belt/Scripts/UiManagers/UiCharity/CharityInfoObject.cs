/*
 * Fills one charity card: name, description, support percentage, image and two buttons. SetupInfo
 * is the entry point. It stores the link and id, sets the texts and slider, sizes the description
 * and decides whether it scrolls, then sets the name and either loads the image from the url or
 * uses the given sprite. The name display and image loading override ImageLoader hooks. Support
 * compares the saved choice with this card's lowercased full name before asking
 * NetworkCommunication to change it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharityInfoObject : ImageLoader
{
	[Range(0, 3)]
	public int index;
	
    public Button supportButton;
    public Button learnMoreButton;
    public Text ticketText;
    public Text infoText;	
	public Slider slider;
	public Scrollbar infoScollbar;
	public TALNETRO.ScrollRectNested scrollRect;

	private RectTransform _textBox;

	private int _ticket;
	private string _id;
	private string _fullName;
	private string _linkWebPage;
	
	private bool _scrollable = true;

	/// <summary>
	/// Does not clear existing listeners; call RemoveAllListeners first, or each click runs the
	/// handlers twice.
	/// </summary>
	public void AddListeners()
	{
		supportButton.onClick.AddListener(OnClickSupport);
		learnMoreButton.onClick.AddListener(OnClickMoreInfo);
	}
	
	public void RemoveAllListeners()
	{
		supportButton.onClick.RemoveAllListeners();
		learnMoreButton.onClick.RemoveAllListeners();
	}
	
	void OnClickSupport()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();

		string supportCharity = PlayerPrefs.GetString("BigTimeCharitySupport", string.Empty);
		// If this card matches the saved support (compared in lowercase), an info popup is shown
		// instead. Otherwise the music switches to the winner loop unless it is already playing,
		// and the update is sent.
		if(supportCharity == string.Empty || supportCharity != _fullName.ToLower())
		{
			// Change BGM
			if(!AudioManager.IsPlaying ("Winner Page BGM Loop NORM", SoundType.MUSIC))
			{
				AudioManager.StopSoundOfType(SoundType.MUSIC);
				AudioManager.PlayLoop("Audio/BGM/Shell/Winner Page BGM Loop NORM", SoundType.MUSIC, 0.5f, false, 2);
			}
						
			NetworkCommunication.Instance.UpdateCharity(_fullName, _id);
		} 
		else
		{			
			string popupText = SmartLocalization.LanguageManager.Instance.GetTextValue("TALNETRO.Text.AlreadySupportCharity");
			ForegroundManager.Instance.OpenPopup1Btn( POPUP.SIMPLE_DIALOG
			                                        , popupText
			                                        , "Info"
			                                        , "Ok"
			                                        , null);
		}
	}
	
	void OnClickMoreInfo()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();

		Application.OpenURL(_linkWebPage);
	}
	
	/// <summary>
	/// Reapplies the scroll state worked out in SetTextScroller; isReset also sets the scrollbar
	/// value to 1.
	/// </summary>
	public void SetTextScoll(bool isReset = false)
	{
		scrollRect.vertical = _scrollable;
		infoScollbar.gameObject.SetActive(_scrollable);
		
		if(isReset)
		{
			infoScollbar.value = 1f;
		}
	}

	void SetTextScroller()
	{
		if(_textBox == null)
		{
			_textBox = scrollRect.GetComponent<RectTransform>();
		}
		// The text height grows to fit its content first, and scrolling is turned on only if that
		// height exceeds the scroll area's height.
		infoText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 
		                                                 infoText.preferredHeight);
		
		if(infoText.preferredHeight > _textBox.sizeDelta.y)
		{
			_scrollable = true;
		}
		else
		{
			_scrollable = false;
		}
		
		scrollRect.vertical = _scrollable;
		infoScollbar.gameObject.SetActive(_scrollable);
	}

	public void SetupInfo(string name, string info, string url, long percent, string link, Sprite sprite, string id)
	{
		_linkWebPage = link;
		_id = id;
							
		infoText.text = info;

		// percent is a 0 to 100 value, so 45 gives a slider value of 0.45 and "45%". Without a
		// positive MAX_CHARITY_TICKETS, both show zero.
		if( Constants.MAX_CHARITY_TICKETS > 0)
		{
			 slider.value = percent/100f;
		     ticketText.text =percent.ToString() + "%";
		}else
		{
			slider.value = 0.0f;
			ticketText.text = "0%";
		}

		// Runs after infoText is set, so that preferredHeight measures the new text.
		SetTextScroller();
		
		CheckingName(name);

		if(sprite == null)
		{
			CheckingLoadImage(url, string.Empty);
		}
		else
		{
			SetSprite(sprite);
		}
	}
	
	protected override void CheckingName(string myName)
	{			
		// The full string, with null turned into empty, is kept for the support comparison, and
		// only the trimmed part before the first | is shown. Example: "Name | extra" shows "Name".
		_fullName = myName ?? string.Empty;
		string[] trimName = _fullName.Split('|');
		userName.text = trimName[0].Trim();
	}
		
	protected override void CheckingLoadImage(string imagePath, string fbId = "")
	{
		// An empty path shows the default image instead of loading.
		if(imagePath != string.Empty)
		{
			// _link is assigned only while it is null, so a later path does not replace one
			// already set.
			if(_link == null)
			{
				_link = imagePath;
			}
			LoadImage();
		}
		else
		{
			ShowDefault();
		}
	}
}
