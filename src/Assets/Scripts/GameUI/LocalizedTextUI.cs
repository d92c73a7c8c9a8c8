/*
 * Keeps a UI Text filled from the language file by key. Callers can switch keys and fill the
 * placeholders with plain, coloured or plural values. Once any caller has set the text, enabling
 * the object no longer overwrites it with the key's raw template.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using TALNETRO;

/// A UI Text whose content comes from the language file ({0}, {1}.. filled in, optionally coloured).
[RequireComponent(typeof(Text))]
public class LocalizedTextUI : MonoBehaviour
{
	private const string PLURAL_SUFFIX = ".Plural";

	public string localizedKey = string.Empty;

	private Text _text;
	/// <summary>
	/// Set by every SetText; it stops OnEnable from replacing text a caller has filled.
	/// </summary>
	private bool _filledByCaller;

	private Text text
	{
		get
		{
			if (_text == null)
			{
				_text = GetComponent<Text>();
			}
			return _text;
		}
	}

	// Shows the scene's key; a text a caller has filled keeps what the caller set.
	void OnEnable()
	{
		if (!_filledByCaller && !string.IsNullOrEmpty(localizedKey))
		{
			text.text = GetValue(localizedKey);
		}
	}

	public void UpdateKey(string key)
	{
		localizedKey = key;
		SetText(GetValue(key));
	}

	public void UpdateKeyAndReplaceString(string key, string[] replaces, string[] colorHex)
	{
		localizedKey = key;
		ReplaceWithString(replaces, colorHex);
	}

	public void UpdateKeyAndReplaceNumber(bool usePlural, string key, int number)
	{
		localizedKey = key;
		ReplaceWithNumber(usePlural, number, null);
	}

	public void ReplaceWithString(string[] replaces, string[] colorHex)
	{
		SetText(Replace(GetValue(localizedKey), replaces, colorHex));
	}

	public void ReplaceWithNumber(bool usePlural, long number, string[] colorHex)
	{
		// Any count other than one uses the plural template, so 0 and 3 take Key.Plural and 1
		// takes Key.
		string format = usePlural && number != 1 ? GetPluralValue(localizedKey) : GetValue(localizedKey);
		SetText(Replace(format, new string[] { Conversion.AddCommas(number) }, colorHex));
	}

	public void ReplaceWithStringAndPural(bool usePlural, long count, string[] replaces, string[] colorHex, string[] pluralReplaces)
	{
		bool plural = usePlural && count != 1;
		string format = plural ? GetPluralValue(localizedKey) : GetValue(localizedKey);
		// In the plural case pluralReplaces is used when it is given; otherwise replaces is used.
		SetText(Replace(format, plural && pluralReplaces != null ? pluralReplaces : replaces, colorHex));
	}

	private void SetText(string value)
	{
		_filledByCaller = true;
		text.text = value;
	}

	private string GetValue(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			// An empty key becomes a bare {0}, so the first replacement is shown on its own.
			return "{0}";
		}

		string value = LanguageManager.Instance.GetTextValue(key);
		// A key missing from the language file is shown as the key itself.
		return value ?? key;
	}

	private string GetPluralValue(string key)
	{
		string value = string.IsNullOrEmpty(key) ? null : LanguageManager.Instance.GetTextValue(key + PLURAL_SUFFIX);
		// Falls back to the singular value when Key.Plural does not exist.
		return value ?? GetValue(key);
	}

	private static string Replace(string format, string[] replaces, string[] colorHex)
	{
		if (replaces == null || replaces.Length == 0)
		{
			return format;
		}

		object[] values = new object[replaces.Length];
		for (int i = 0; i < replaces.Length; i++)
		{
			if (colorHex != null && i < colorHex.Length && !string.IsNullOrEmpty(colorHex[i]))
			{
				values[i] = "<color=#" + colorHex[i] + ">" + replaces[i] + "</color>";
			}
			else
			{
				values[i] = replaces[i];
			}
		}
		// A placeholder in the template beyond the number of values makes string.Format throw.
		return string.Format(format, values);
	}
}
