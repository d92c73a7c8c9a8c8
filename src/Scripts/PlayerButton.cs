using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One character choice on the character panel: a Toggle in the panel's ToggleGroup; turning it on picks the character.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class PlayerButton : MonoBehaviour
{
	public CHARACTER character;
	public Image image;

	private Toggle _toggle;
	private Sprite _icon;
	private Sprite _unlockedIcon;

	public void Initialize (CharacterData data, Sprite icon, Sprite unlockedIcon)
	{
		_icon = icon;
		_unlockedIcon = unlockedIcon;
		_toggle = GetComponent<Toggle> ();
		_toggle.onValueChanged.RemoveAllListeners ();
		_toggle.isOn = PlayerProfile.currentCharacter == character;
		_toggle.onValueChanged.AddListener (OnValueChanged);
		UpdateImage ();
	}

	private void OnValueChanged (bool isOn)
	{
		if (isOn) {
			PlayerProfile.currentCharacter = character;
			PlayerPrefs.SetString ("BigTimePlayerPreferredCharacter", character.ToString ());
		}
		UpdateImage ();
	}

	private void UpdateImage ()
	{
		image.sprite = _toggle.isOn ? _unlockedIcon : _icon;
	}
}
