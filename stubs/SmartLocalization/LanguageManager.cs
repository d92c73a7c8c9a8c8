// Stand-in for Smart Localization (SmartLocalization.LanguageManager): loads the cultures and the texts from Resources as JSON.
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	// Resources/Localization/Languages.json: [{"languageCode":"en","nativeName":"English"}, ...], the first is the default.
	// Resources/Localization/Language.<languageCode>.json: {"key":"text", ...}.
	public class LanguageManager : MonoBehaviour
	{
		const string Folder = "Localization/";

		static LanguageManager _instance;
		static bool _dontDestroyOnLoad;

		List<SmartCultureInfo> _cultures = new List<SmartCultureInfo>();

		public event ChangeLanguageEventHandler OnChangeLanguage;

		public Dictionary<string, string> RawTextDatabase { get; private set; }
		public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

		public static LanguageManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
					if (_dontDestroyOnLoad)
					{
						DontDestroyOnLoad(_instance.gameObject);
					}
					_instance.LoadCultures();
				}
				return _instance;
			}
		}

		public static bool HasInstance
		{
			get { return _instance != null; }
		}

		public static void SetDontDestroyOnLoad()
		{
			_dontDestroyOnLoad = true;
			if (_instance != null)
			{
				DontDestroyOnLoad(_instance.gameObject);
			}
		}

		public int NumberOfSupportedLanguages
		{
			get { return _cultures.Count; }
		}

		void LoadCultures()
		{
			RawTextDatabase = new Dictionary<string, string>();
			TextAsset languages = Resources.Load<TextAsset>(Folder + "Languages");
			if (languages == null)
			{
				Debug.LogError("SmartLocalization: Resources/" + Folder + "Languages is missing");
				return;
			}
			_cultures = JsonConvert.DeserializeObject<List<SmartCultureInfo>>(languages.text);
			if (_cultures.Count > 0)
			{
				LoadLanguage(_cultures[0]);
			}
		}

		void LoadLanguage(SmartCultureInfo culture)
		{
			TextAsset texts = Resources.Load<TextAsset>(Folder + "Language." + culture.languageCode);
			if (texts == null)
			{
				Debug.LogError("SmartLocalization: Resources/" + Folder + "Language." + culture.languageCode + " is missing");
				return;
			}
			// Real Smart Localization reads the language files as .resx XML; this stub reads JSON.
			RawTextDatabase = JsonConvert.DeserializeObject<Dictionary<string, string>>(texts.text);
			CurrentlyLoadedCulture = culture;
		}

		public void ChangeLanguage(string languageCode)
		{
			SmartCultureInfo culture = _cultures.Find(c => c.languageCode == languageCode);
			if (culture == null)
			{
				Debug.LogError("SmartLocalization: language \"" + languageCode + "\" is not supported");
				return;
			}
			LoadLanguage(culture);
			if (OnChangeLanguage != null)
			{
				OnChangeLanguage(this);
			}
		}

		public List<SmartCultureInfo> GetSupportedLanguages()
		{
			return new List<SmartCultureInfo>(_cultures);
		}

		// The device's language if a language file is shipped for it, else null.
		public SmartCultureInfo GetSupportedSystemLanguage()
		{
			string systemCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return _cultures.Find(c => c.languageCode == systemCode);
		}

		public string GetSupportedSystemLanguageCode()
		{
			// A device language without a shipped file gets the default language (the first), as the app expects a usable code.
			SmartCultureInfo culture = GetSupportedSystemLanguage();
			if (culture == null && _cultures.Count > 0)
			{
				culture = _cultures[0];
			}
			return culture == null ? string.Empty : culture.languageCode;
		}

		public string GetTextValue(string key)
		{
			string text;
			if (RawTextDatabase.TryGetValue(key, out text))
			{
				return text;
			}
			Debug.LogError("SmartLocalization: no text for key \"" + key + "\"");
			return null;
		}
	}
}
