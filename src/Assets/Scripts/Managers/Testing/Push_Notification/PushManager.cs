/*
 * Asks the player for push permission, registers with OneSignal and the native Android layer, and
 * submits the first device token it gets to the server. Start registers at once when notifications
 * are already enabled or an earlier registration was recorded; otherwise a one-button dialog
 * starts registration. The token is handled right away and again through the native event if it
 * arrives later. A coroutine then waits until the network layer reports registered and online
 * before submitting.
 */
using SmartLocalization;
using System.Collections;
using UnityEngine;

public class PushManager : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key set to 1 once registration has begun, so later launches skip the dialog.
    /// </summary>
    private const string kBigTimePushPopup = "BigTimePushPopup";
    public string AndroidProjectNumber = "ANDROID_PROJECT_NUMBER";

    private string _regToken;
    private static OneSignal.NotificationOpened ov;
    /// <summary>
    /// Static, so every instance shares this flag for the whole process and the token is submitted
    /// at most once.
    /// </summary>
    private static bool tokenSent = false;

    void Awake()
    {
        // Kept across scene loads so the submit coroutine is not cut off by a scene change.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        bool shouldShowPopup = NativeManager.Instance.IsNoticationEnabled();

        // A stored flag from an earlier registration counts as consent even when the native check
        // says notifications are off.
        if (PlayerPrefs.GetInt(kBigTimePushPopup, 0) == 1) shouldShowPopup = true;

        if (!shouldShowPopup)
        {
            string popupText = LanguageManager.Instance.GetTextValue("TALNETRO.Text.Notification");
            string headerText = LanguageManager.Instance.GetTextValue("TALNETRO.Header.Info");
            string buttonText = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.Yes");

            ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, popupText, headerText, buttonText, (clickedBtnText) =>
            {
                RegisterPushNotification();
                PlayerPrefs.SetInt(kBigTimePushPopup, 1);
            }, TextAnchor.UpperCenter);
        }
        else
        {
            RegisterPushNotification();
            PlayerPrefs.SetInt(kBigTimePushPopup, 1);
        }
    }

    void RegisterPushNotification()
    {
        OneSignal.StartInit("ONESIGNAL_APP_ID", "GOOGLE_PROJECT_NUMBER")
             .HandleNotificationOpened(HandleNotificationOpened)
             .EndInit();


        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

        // Subscribe before asking for the token so a token delivered later by the event is not
        // missed.
        NativeManager.onRegisterAndroidPush += RegisterAndroidPushEvent;
        _regToken = NativeManager.Instance.InitPushNotificationAndroid(AndroidProjectNumber);
        // The token returned here may be empty if the native side has none yet; the handler
        // ignores empty tokens and waits for the event.
        RegisterAndroidPushEvent(_regToken);
    }

    static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }

    void RegisterAndroidPushEvent(string token)
    {
        PlatformDebugConsole.Print("Android token = " + token);
        if (!string.IsNullOrEmpty(token))
        {
            _regToken = token;
            // Unsubscribe once a usable token is held, so later events do nothing.
            NativeManager.onRegisterAndroidPush -= RegisterAndroidPushEvent;
            if (!tokenSent)
            {
                PushTokenReceived(_regToken);
                tokenSent = true;
            }
        }
    }

    void PushTokenReceived(string token)
    {
        PlatformDebugConsole.Print("The Token is : " + token);
        PlayerProfile.notificationString = token;
        StartCoroutine(SubmitInfo());
    }

    IEnumerator SubmitInfo()
    {
        // Checks every 10 seconds: when not ready, a new coroutine starts and waits another 10
        // seconds, repeating until both flags are true.
        yield return new WaitForSeconds(10);
        if (NetworkCommunication.Instance.registered && NetworkCommunication.Instance.isOnline)
        {
            NetworkCommunication.Instance.SubmitPushInformation();
        }
        else
        {
            StartCoroutine(SubmitInfo());
        }
    }

    void Update()
    {
        if (NetworkCommunication.Instance.isOnline)
        {
        }
    }
}
