/*
 * Wraps the SmartLocalization LanguageManager singleton. It picks a language code from
 * PlayerPrefs, or from the device's supported system language, loads it, and keeps the current raw
 * text table and the list of supported cultures. Initialize must run before ChangeLanguage or
 * UpdateLanguage, because it fetches the manager those methods call and subscribes
 * OnLanguageChanged. That handler refreshes the table and raises the static OnChangeLanguageEvent
 * with the loaded culture's native name. ChangeLanguage saves the chosen code, so later sessions
 * start in it.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;

public class LocalizationManager : MonoBehaviour
{
				private static LocalizationManager _instance;
				private LanguageManager _languageManager;
				private string _languageCode;
				private Dictionary<string, string> _currentLanguageValues;
				private List<SmartCultureInfo> _availableLanguages;
				public delegate void OnChangeLanguage (string name);
				public static event OnChangeLanguage OnChangeLanguageEvent;

				/// <summary>
				/// Lazily finds an existing component in the scene, or else creates a new
				/// GameObject that carries one, and caches the result.
				/// </summary>
				public static LocalizationManager Instance {
								get {
												if (_instance == null) {
																_instance = FindObjectOfType (typeof(LocalizationManager)) as LocalizationManager;
																if (_instance == null) {
																				_instance = new GameObject ("LocalizationManager").AddComponent<LocalizationManager> ();
																}
												}
												return _instance;
								}
				}

				/// <summary>
				/// Resolved once. A saved code wins, and an empty saved value falls back to the
				/// system language. The code stays null while no LanguageManager exists, so a later
				/// read tries again.
				/// </summary>
				public string LanguageCode {
								get {
												if (_languageManager == null) {
																_languageManager = LanguageManager.Instance;
												}

												if (_languageCode == null && _languageManager != null) {

																_languageCode = PlayerPrefs.GetString ("BigTimeCurrentLanguageCode", string.Empty);
																if (_languageCode == string.Empty) {
																				_languageCode = _languageManager.GetSupportedSystemLanguageCode ();
																}

																return _languageCode;
												}

												return _languageCode;
								}
				}

				public List<SmartCultureInfo> GetAvailableLanguage {
								get { return _availableLanguages; }
				}

				public Dictionary<string, string> CurrentLanguageValues {
								get { return _currentLanguageValues; }
				}

				public void Initialize ()
				{
								_languageManager = LanguageManager.Instance;

								if (_languageManager != null) {
												_languageManager.ChangeLanguage (LanguageCode);

												// With zero languages, the table and the language
												// list stay null and only an error is logged.
												if (_languageManager.NumberOfSupportedLanguages > 0) {
																_currentLanguageValues = _languageManager.RawTextDatabase;
																_availableLanguages = _languageManager.GetSupportedLanguages ();
												} else {
																Debug.LogError ("No languages are created!, Open the Smart Localization plugin at Window->Smart Localization and create your language!");
												}

												// The subscription keeps CurrentLanguageValues in
												// step with every later language switch, including
												// those made through ChangeLanguage.
												LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;
								}
				}

				public void ChangeLanguage (string languageCode)
				{
								_languageCode = languageCode;
								PlayerPrefs.SetString ("BigTimeCurrentLanguageCode", _languageCode);
								_languageManager.ChangeLanguage (_languageCode);
				}

				public void UpdateLanguage ()
				{
								_languageManager.ChangeLanguage (LanguageCode);
				}

				/// <summary>
				/// This object and the plugin's manager both survive scene loads, so the
				/// subscription made in Initialize is kept.
				/// </summary>
				private void Awake ()
				{
								LanguageManager.SetDontDestroyOnLoad ();
								DontDestroyOnLoad (gameObject);
				}

				void OnDestroy ()
				{
								// Unsubscribes only when a manager already exists, so that
								// teardown does not create one through Instance.
								if (LanguageManager.HasInstance) {
												LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
								}
				}

				private void OnLanguageChanged (LanguageManager languageManager)
				{
								_currentLanguageValues = languageManager.RawTextDatabase;
								if (OnChangeLanguageEvent != null) {
												OnChangeLanguageEvent (languageManager.CurrentlyLoadedCulture.nativeName);
								}
				}
}
