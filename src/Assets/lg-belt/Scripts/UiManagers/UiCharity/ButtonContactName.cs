/*
 * A toggle button for one contact name in a list. Awake caches the Button and Text and resets the
 * colour, and OnEnable wires up the click. A click flips the selection, swaps the image colour and
 * raises the static onclickButton event with the clicked instance. Because the event is static,
 * every subscriber hears clicks from all instances.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ButtonContactName : MonoBehaviour {

	private const int CHAR_LIMIT_LINE = 27;

	private Button _button;
	private Text _text;
	private string _name;

	private int _index;

	private bool _isSelected;
	public bool isSelected {
		get { return _isSelected; }
	}

	public string text {
		get { return _name; }
		// Names longer than 27 characters get one line break at character 27, so a 30-character
		// name shows as 27 characters, then 3. Only one break is ever added. This relies on _text,
		// which Awake sets.
		set {
			_name = value;
			if(_name.Length > CHAR_LIMIT_LINE)
			{
				string firstNamePart = _name.Substring(0, CHAR_LIMIT_LINE);
				string lastNamePart = _name.Substring(CHAR_LIMIT_LINE, _name.Length - CHAR_LIMIT_LINE);
																				
				_text.text = firstNamePart + Environment.NewLine + lastNamePart;
			}
			else
			{
				_text.text = value;
			}
		}
	}
	
	public int index {
		get { return _index; }
		set {
			_index = value;
		}
	}

	public Color normalColor = Color.white;
	public Color selectedColor = Color.white;

	public delegate void OnClickButton(ButtonContactName btn);
	public static event OnClickButton onclickButton;

	void OnEnable()
	{
		if(_text == null)
		{
			_text = GetComponentInChildren<Text>();
		}
		// Cleared first so that re-enabling does not register OnClick twice; this relies on Awake
		// having already set _button.
		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(OnClick);
	}
	
	void OnDisable()
	{
		_button.onClick.RemoveAllListeners();
	}
	
	void OnClick()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound();

		_isSelected = !_isSelected;

		if(_isSelected)
		{
			_button.image.color = selectedColor;
		}
		else
		{
			_button.image.color = normalColor;
		}

		if(onclickButton != null)
		{
			onclickButton(this);
		}
	}

	void Awake()
	{
		_button = GetComponent<Button>();
		_text = GetComponentInChildren<Text>();

		_button.image.color = normalColor;
		_isSelected = false;

		_index = 0;
	}
}
