/*
 * Lists prize winners fetched from the server in pages of ten, adding a cloned button for each
 * winner below the ones already shown. OnEnable subscribes to NetworkCommunication's winners
 * events and OnDisable unsubscribes, so results only arrive while the panel is active. The first
 * page loads on enable, or on reconnect through UpdateConnection, only while no winners are held
 * yet. Choosing a winner stores it and the current page in Constants, downloads its picture once,
 * and then opens the winner panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Winners : Panel 
{
	private const int WINNERS_PER_PAGE = 10;
	
	public Button winnerButton;
	public Button moreButton;
	public Button backButton;
	public Text emptyText;
	
	/// <summary>
	/// Parallel lists: the button at index i shows _winners[i], and ClickWinner relies on that
	/// pairing.
	/// </summary>
	private List<Button> _items = new List<Button>();
	private List<Winner> _winners = new List<Winner>();
	private int _page;
	
	private void OnEnable()
	{
		OnEnabled();
		
		// The template stays hidden; only its clones are shown.
		winnerButton.gameObject.SetActive(false);
		NetworkCommunication.OnWinnersReceived += OnWinnersReceived;
		NetworkCommunication.OnWinnersFailed += OnWinnersFailed;
		
		// The lists survive a disable, so enabling the panel again does not fetch or duplicate
		// pages already shown.
		if (_winners.Count == 0)
		{
			LoadPage(0);
		}
	}
	
	private void OnDisable()
	{
		NetworkCommunication.OnWinnersReceived -= OnWinnersReceived;
		NetworkCommunication.OnWinnersFailed -= OnWinnersFailed;
	}
	
	#region Public Method
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init()
	{
		base.Init();
		
		_panelType = PANEL.WINNERS;
		
		_isShowStripPanel = true;
	}
	
	/// <summary>
	/// Called when panel is fully opened.
	/// </summary>
	public override void OnPanelReady()
	{
		base.OnPanelReady();
	}
	#endregion
	
	#region Connections
	/// <summary>
	/// Adds any listener related to this panel.
	/// </summary>
	public override void AddListeners()
	{
		base.AddListeners();
		
		moreButton.onClick.AddListener(ClickMore);
		backButton.onClick.AddListener(ClickBack);
		for (int i = 0; i < _items.Count; i++)
		{
			// Copying i gives each lambda its own index instead of the loop variable's final
			// value.
			int index = i;
			_items[i].onClick.AddListener(() => ClickWinner(index));
		}
	}
	
	/// <summary>
	/// Removes all listeners related to this panel.
	/// </summary>
	public override void RemoveListeners()
	{
		moreButton.onClick.RemoveAllListeners();
		backButton.onClick.RemoveAllListeners();
		for (int i = 0; i < _items.Count; i++)
		{
			_items[i].onClick.RemoveAllListeners();
		}
	}
	
	protected override void UpdateConnection()
	{
		// Reloads page 0 after a reconnect only if nothing has been loaded yet.
		if (_isConnect && _winners.Count == 0)
		{
			LoadPage(0);
		}
	}
	#endregion
	
	#region Winners
	private void LoadPage(int page)
	{
		_page = page;
		ForegroundManager.Instance.ShowLoader(true);
		NetworkCommunication.Instance.GetWinners(WINNERS_PER_PAGE, page);
	}
	
	private void OnWinnersReceived(List<Winner> winners)
	{
		ForegroundManager.Instance.HideLoader();
		
		// AddListeners walks every item, old ones included, so removing first keeps exactly one
		// ClickWinner per button.
		RemoveListeners();
		for (int i = 0; i < winners.Count; i++)
		{
			Button item = Instantiate(winnerButton.gameObject, winnerButton.transform.parent).GetComponent<Button>();
			// Numbered by the running total before the Add, so the first winner of the second page
			// is Winner11.
			item.gameObject.name = "Winner" + (_winners.Count + 1);
			item.gameObject.SetActive(true);
			Text label = item.GetComponentInChildren<Text>(true);
			if (label != null)
			{
				label.text = (winners[i].FirstName + " " + winners[i].LastName).Trim() + "  $" + TALNETRO.Conversion.AddCommas(winners[i].Prize);
			}
			_winners.Add(winners[i]);
			_items.Add(item);
		}
		
		emptyText.gameObject.SetActive(_winners.Count == 0);
		// A full page means more may follow; for example, 7 results hide the button.
		moreButton.gameObject.SetActive(winners.Count >= WINNERS_PER_PAGE);
		AddListeners();
	}
	
	private void OnWinnersFailed()
	{
		ForegroundManager.Instance.HideLoader();
		// LoadPage already set _page to the failed page, so stepping back lets the next ClickMore
		// request it again; for example, page 2 fails, _page becomes 1, and More asks for 2.
		_page = Mathf.Max(0, _page - 1);
		emptyText.gameObject.SetActive(_winners.Count == 0);
	}
	#endregion
	
	#region Actions
	private void ClickMore()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		LoadPage(_page + 1);
	}
	
	private void ClickWinner(int index)
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();
		
		Cleanup();
		Constants.CURRENT_TALNETRO = _winners[index];
		Constants.CURRENT_TALNETRO_PAGE = _page;
		ForegroundManager.Instance.ShowLoader(true);
		StartCoroutine(LoadPicture(_winners[index]));
	}
	
	/// <summary>
	/// Loads the winner's picture (the winner page sizes it) and opens the winner page.
	/// </summary>
	private IEnumerator LoadPicture(Winner winner)
	{
		if (winner.Picture == null)
		{
			// The Facebook image is used when set; otherwise ImageLocation is used.
			WWW www = new WWW(string.IsNullOrEmpty(winner.FBImageLocation) ? winner.ImageLocation : winner.FBImageLocation);
			yield return www;
			
			// A download error or a missing texture falls back to a blank 1x1 texture, so a sprite
			// always exists. It is cached on the winner, so later clicks skip the download.
			Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
			www.Dispose();
			if (texture == null)
			{
				texture = new Texture2D(1, 1);
			}
			winner.Picture = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
		}
		
		ForegroundManager.Instance.HideLoader();
		PanelManager.Instance.OpenPanel(PANEL.WINNER);
	}
	
	private void ClickBack()
	{
		ForegroundManager.Instance.PlayTouchEffectBackwardSound();
		
		OpenPanel(PANEL.GAME_SELECTION);
	}
	#endregion
}
