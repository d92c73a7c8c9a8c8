/*
 * Sets up the character selection list. Awake gathers the PlayerButtons under the toggle group,
 * including inactive ones, and loads the character data. The Start coroutine pairs each button
 * with the data entry at the same index and its icons. It then opens the character info popup the
 * first time only. The info button is wired in OnEnable and cleared in OnDisable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

public class LoadCharacterData : MonoBehaviour
{
	public ToggleGroup Content;
	private PlayerButton[] _playerButtons;
	public Sprite[] CharacterIcons;
	public Sprite[] CharacterUnlockedIcons;
	public Button playerInfoButton;
	private CharacterData[] _charactersData;
	private bool _hasShowedInfo;
	
	void OnEnable ()
	{

		// Clearing first keeps repeated enables from stacking duplicate listeners.
		playerInfoButton.onClick.RemoveAllListeners ();
		playerInfoButton.onClick.AddListener (ClickPlayerInfo);
	}

	void OnDisable ()
	{
		playerInfoButton.onClick.RemoveAllListeners ();
	}

	private void ClickPlayerInfo ()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound ();
		ForegroundManager.Instance.OpenStaticPopup (POPUP.CHARACTER_INFO, null);
	}

	#region Unity5 Events Methods

	private void Awake ()
	{
		if (Content == null) {
			Content = GetComponentInChildren<ToggleGroup> ();
		}
		_playerButtons = Content.GetComponentsInChildren<PlayerButton> (true);

		// The JSON resource is parsed once and cached on PlayerProfile for later instances.
		if(PlayerProfile.characterData == null) {
			TextAsset charData = (TextAsset) Resources.Load ("TALNETRO/Data/character");
			PlayerProfile.characterData = JsonConvert.DeserializeObject<CharacterData[]> (charData.text);
		}
		_charactersData = PlayerProfile.characterData;
	}

	private IEnumerator Start ()
	{
		while (_playerButtons == null || _playerButtons.Length == 0) {
			yield return new WaitForEndOfFrame ();
		}

		// Needs at least as many data entries as buttons.
		for (int i = 0; i < _playerButtons.Length; i++) {
			_playerButtons [i].Initialize (_charactersData [i],
				GetIcon (_charactersData [i].icon),
				GetUnlockedIcon (_charactersData [i].unlockIcon)
			);
		}

		yield return new WaitForSeconds (0.5f);

		_hasShowedInfo = PlayerPrefs.GetInt ("BigTimeShowedPlayerInfo", 0) == 1 ? true : false;

		// The flag is saved before the popup opens, so the popup appears only once while the
		// preference is kept.
		if (!_hasShowedInfo) {
			PlayerPrefs.SetInt ("BigTimeShowedPlayerInfo", 1);
			ForegroundManager.Instance.OpenStaticPopup (POPUP.CHARACTER_INFO, null);
		}
	}
	
	/// <summary>
	/// Both icon lookups match by sprite name and return null when none matches.
	/// </summary>
	private Sprite GetIcon (string name)
	{
		for (int i = 0; i < CharacterIcons.Length; i++) {
			if (CharacterIcons [i].name == name) {
				return CharacterIcons [i];
			}
		}
		return null;
	}
	
	private Sprite GetUnlockedIcon (string name)
	{
		for (int i = 0; i < CharacterUnlockedIcons.Length; i++) {
			if (CharacterUnlockedIcons [i].name == name) {
				return CharacterUnlockedIcons [i];
			}
		}
		return null;
	}
	#endregion
}
