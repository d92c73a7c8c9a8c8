/*
 * Bridges Unity code to two Android Java singletons. Calls go out through AndroidJavaObject, and
 * results come back through public callback methods that relay them to static events. In the OSX
 * editor no Java objects are created. Each call there instead returns a fixed default or invokes
 * the matching callback with canned data, so listeners can run without a device. Awake must run
 * before any call, because it fills _plugin and _platformPlugin. AlertMessage keeps its id in _id,
 * and alertTrueFalse later reports that id along with the answer.
 */
using UnityEngine;
using System;

public class NativeManager : MonoBehaviour {

				public static event Action<string> photoReturnSucceededEvent;
				public static event Action photoReturnCanceledEvent;
				public static event Action photoReturnFailedEvent;
				public static event Action<string> imageReturnSucceededEvent;
				public static event Action imageReturnCanceledEvent;
				public static event Action imageReturnFailedEvent;
				public static event Action<bool, int> alertEvent;
				public static event Action<string> sendFBMessageEvent;
				public static event Action<string> getContactListSMSEvent;
				public static event Action<string> getContactListEMAILEvent;
				public static event Action<string> smsFinishedEvent;
				public static event Action<string> emailFinishedEvent;
				public static event Action userCancelEvent;
				public static event Action<string> onRegisterAndroidPush;

				/// <summary>
				/// Java singleton from the unity bridge class, used by most calls. Awake sets it,
				/// and it stays null in the OSX editor.
				/// </summary>
				private static AndroidJavaObject _plugin;
				/// <summary>
				/// Second Java singleton, used only for the external directory and the video ad
				/// calls.
				/// </summary>
				private static AndroidJavaObject _platformPlugin;
				private static NativeManager instance;
				/// <summary>
				/// Id of the latest AlertMessage. A second alert sent before the first is answered
				/// overwrites it, so the answer carries the newer id.
				/// </summary>
				private int _id;

				/// <summary>
				/// Finds an existing component or creates a GameObject named "NativeManager" that
				/// carries one, then caches it.
				/// </summary>
				public static NativeManager Instance
				{
					get {
							if(instance == null) {
									instance = FindObjectOfType(typeof(NativeManager)) as NativeManager;
									if(instance == null) {
										instance = new GameObject ("NativeManager").AddComponent<NativeManager>();
									}
							}
								
							return instance;
					}
				}

				/// <summary>
				/// DontDestroyOnLoad keeps this object and the static Java references across scene
				/// loads. The using blocks dispose only the AndroidJavaClass handles; the instance
				/// objects they return are kept.
				/// </summary>
				void Awake()
				{
								DontDestroyOnLoad (gameObject);

								if (Application.platform != RuntimePlatform.OSXEditor) {
										using(AndroidJavaClass plugin = new AndroidJavaClass("com.talnetro.unitybridge.UnityBridge")){
												_plugin = plugin.CallStatic<AndroidJavaObject>("instance");
										}

										using(AndroidJavaClass platformPlugin = new AndroidJavaClass("com.fenletra.winrplatformbridge.PlatformBridge")){
												_platformPlugin = platformPlugin.CallStatic<AndroidJavaObject>("instance");
										}
								}
				}
		
				/// <summary>
				/// The id never reaches Java. It is only held so alertTrueFalse can pair it with
				/// the user's answer.
				/// </summary>
				public void AlertMessage(string title, string description, int id = 0)
				{
						_id = id;

						if (Application.platform != RuntimePlatform.OSXEditor) {
								_plugin.Call("AlertMessage", title, description);
						}
				}

				/// <summary>
				/// Returns whatever the Java method "InitNotication" gives for the project number.
				/// In the editor it returns an empty string.
				/// </summary>
				public string InitPushNotificationAndroid (string projectNumber)
				{
						if (Application.platform != RuntimePlatform.OSXEditor) {
								return _plugin.Call<string>("InitNotication", projectNumber);
						}
			
						return string.Empty;
				}

				/// <summary>
				/// In the editor this reports notifications as enabled (true), while the other
				/// capability checks report false there.
				/// </summary>
				public bool IsNoticationEnabled ()
				{
						if (Application.platform != RuntimePlatform.OSXEditor) {
								return _plugin.Call<bool>("IsNoticationEnabled");
						}
			return true;
		}

		public bool CanSendFBMessage ()
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								return _plugin.Call<bool>("CanSendFBMessage");
				}	

				return false;
		}
		
		/// <summary>
		/// In the editor, sendFBMessageEvent listeners receive "error" at once.
		/// </summary>
		public void SendFBMessage (string link, string name, string caption, string picture, string linkDescription) 
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								_plugin.Call("SendFBMessage", link, name, caption, picture, linkDescription);
				} else {
								sendFBMessage ("error");
				}
		}

		public bool CanSendWhatsAppMessage ()
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								return _plugin.Call<bool>("CanSendWhatsAppMessage");
				}	

				return false;
		}
		
		/// <summary>
		/// This method has no editor fallback, so no event is raised there.
		/// </summary>
		public void SendWhatsAppMessage (string message) 
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								_plugin.Call("SendWhatsAppMessage", message);
				}
		}

		/// <summary>
		/// In the editor, SMS contact listeners receive a fixed JSON array of two contacts. Each
		/// contact has fName, lName and a phones array, and the second contact has three numbers.
		/// </summary>
		public void AskForContactSMS()
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								_plugin.Call("AskForContactSMS");
				} else {
								contactListSMS ("[{\"fName\" : \"Sam\", \"lName\" : \"Tester\" , \"phones\" : [\"555-010-0001\"]},{ \"fName\" : \"James\", \"lName\" : \"Smith\" , \"phones\" : [\"+1-555-010-0002\",\"555-010-0003\",\"555-010-0004\"]}]");
				}
		}
		
		/// <summary>
		/// In the editor, smsFinishedEvent listeners receive "Sent" at once.
		/// </summary>
		public void SendSMSMessage (string body, string phones) 
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								_plugin.Call("SendSMSMessage", body, phones);
				} else {
								smsFinishedWithResult ("Sent");
				}
		}
		
		/// <summary>
		/// Only body, header and emails are passed to Java. In the editor, emailFinishedEvent
		/// listeners receive "Sent" at once.
		/// </summary>
		public void SendEmailMessage (string body, string header, string emails, bool isHTML) 
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								_plugin.Call("SendEmailMessage", body, header, emails);
				} else {
								emailFinishedWithResult ("Sent");
				}
		}

		
		/// <summary>
		/// In the editor, email contact listeners receive a fixed JSON array with the same shape as
		/// the SMS sample, but each entry holds an emails array instead of phones.
		/// </summary>
		public void AskForContactEMAIL()
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								_plugin.Call("AskForContactEMAIL");
				} else {
								contactListEMAIL ("[{\"fName\":\"Sam\",\"lName\":\"Tester\", \"emails\":[\"samtest@personal.example\", \"sam_t@mail.example\"]},{\"fName\":\"Sam\",\"lName\":\"TALNETRO\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam.tester@company.example\",\"lName\":\" \", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam1\",\"lName\":\"Tester1\", \"emails\":[\"sam.tester@company.example\", \"samtest@personal.example\"]},{\"fName\":\"sam2\",\"lName\":\"Tester2\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam3\",\"lName\":\"Tester3\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam4\",\"lName\":\"Tester4\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam5\",\"lName\":\"Tester5\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam6\",\"lName\":\"Tester6\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam7\",\"lName\":\"Tester7\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam8\",\"lName\":\"Tester8\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam9\",\"lName\":\"Tester9\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam10\",\"lName\":\"Tester10\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam11\",\"lName\":\"Tester11\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam12\",\"lName\":\"Tester12\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam13\",\"lName\":\"Tester13\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam14\",\"lName\":\"Tester14\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam15\",\"lName\":\"Tester15\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam16\",\"lName\":\"TTT Tester16\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam17\",\"lName\":\"TTT Tester17\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam18\",\"lName\":\"TTT Tester18\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam19\",\"lName\":\"TTT Tester19\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam20\",\"lName\":\"TTT Tester20\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam21\",\"lName\":\"TTT Tester21\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam22\",\"lName\":\"TTT Tester22\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam23\",\"lName\":\"TTT Tester23\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam24\",\"lName\":\"TTT Tester24\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam25\",\"lName\":\"TTT Tester25\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam26\",\"lName\":\"Tester26\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam27\",\"lName\":\"Tester27\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam28\",\"lName\":\"Tester28\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam29\",\"lName\":\"Tester29\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam30\",\"lName\":\"Tester30\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam31\",\"lName\":\"Tester31\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam32\",\"lName\":\"Tester32\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam33\",\"lName\":\"Tester33\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam34\",\"lName\":\"Tester34\", \"emails\":[\"sam.tester@company.example\"]},{\"fName\":\"sam30\",\"lName\":\"Tester35\", \"emails\":[\"sam.tester@company.example\"]}]");
				}
		}
		
		public bool HasCamera ()
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								return _plugin.Call<bool>("HasCamera");
				}
			
				return false;
		}
	
		/// <summary>
		/// In the editor, a file path under Application.dataPath is passed to the photo listeners
		/// as a successful capture.
		/// </summary>
		public void LaunchCamera ()
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								_plugin.Call("LaunchCamera");
				} else {
								photoReturnSucceeded (Application.dataPath + "/icon/ios/iTunesArtwork.png");
				}
		}
		
		/// <summary>
		/// Gallery results arrive through the image events, not the photo events, so listeners for
		/// the two sources stay separate.
		/// </summary>
		public void LaunchPhotoGallery ()
		{	
				if (Application.platform != RuntimePlatform.OSXEditor) {
								_plugin.Call("LaunchPhotoGallery");
				} else {
								imageReturnSucceeded (Application.dataPath + "/icon/ios/iTunesArtwork.png");
				}
		}

		public string GetPictureFolderPath ()
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								return _plugin.Call<string>("GetPictureFolderPath");
				}	
			
				return string.Empty;
		}

		/// <summary>
		/// This is the only path query that goes through _platformPlugin rather than _plugin.
		/// </summary>
		public string GetExternalDirectory ()
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								return _platformPlugin.Call<string>("GetExternalDirectory");
				}	
						
				return string.Empty;
		}

		public bool PathExist (string path)
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								return _plugin.Call<bool>("PathExist", path);
				}
			
				return false;
		}	

		/// <summary>
		/// Passes the current activity, the video path and the float 1500 to ShowVideoAd. The using
		/// block disposes the local activity reference after the call. In the editor the ad counts
		/// as closed at once, so RemoveAd runs.
		/// </summary>
		public void PlayTalnetroVideoAd(string videoPath)
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								using(AndroidJavaObject activity = GetAndroidActitivy()){
										_platformPlugin.Call("ShowVideoAd", activity, videoPath, 1500f);
								}
				} else {
								onTalnetroAdClose(string.Empty);
				}
		}

		/// <summary>
		/// On device the ad is resumed through the platform plugin. In the editor it closes at
		/// once, as in PlayTalnetroVideoAd.
		/// </summary>
		public void ResumeTalnetroAdVideo()
		{
				if (Application.platform != RuntimePlatform.OSXEditor) {
								_platformPlugin.Call("ResumeTalnetroVideoAd");
				} else {
								onTalnetroAdClose(string.Empty);
				}
		}

		/// <summary>
		/// Reads UnityPlayer.currentActivity. The caller owns the returned object and disposes it,
		/// as PlayTalnetroVideoAd does.
		/// </summary>
		public static AndroidJavaObject GetAndroidActitivy()
		{
				using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
						return jc.GetStatic<AndroidJavaObject>("currentActivity");
				}
		}

		/// <summary>
		/// Each callback from here on raises its event only when there are subscribers. The null
		/// check prevents a NullReferenceException when none are attached.
		/// </summary>
		public void photoReturnSucceeded (string filePath)
		{
				if (photoReturnSucceededEvent != null) {
					photoReturnSucceededEvent (filePath);
				}
		}

		public void photoReturnCanceled ()
		{
				if (photoReturnCanceledEvent != null) {
					photoReturnCanceledEvent ();
				}
		}

		public void photoReturnFailed ()
		{
				if (photoReturnFailedEvent != null) {
					photoReturnFailedEvent ();
				}
		}

		public void imageReturnSucceeded (string filePath)
		{
				if (imageReturnSucceededEvent != null) {
					imageReturnSucceededEvent (filePath);
				}
		}
		
		public void imageReturnCanceled ()
		{
				if (imageReturnCanceledEvent != null) {
					imageReturnCanceledEvent ();
				}
		}
		
		public void imageReturnFailed ()
		{
				if (imageReturnFailedEvent != null) {
					imageReturnFailedEvent ();
				}
		}

		/// <summary>
		/// Any string other than "0" counts as true, so both "1" and "" give true. The answer is
		/// reported together with the stored _id.
		/// </summary>
		public void alertTrueFalse (string data)
		{
				if (alertEvent != null) {
						bool result = (data == "0") ? false : true;
						alertEvent(result, _id);
				}
		}

		public void sendFBMessage (string data)
		{
				if (sendFBMessageEvent != null) {
					sendFBMessageEvent (data);
				}
		}

		public void contactListSMS (string data)
		{
				if (getContactListSMSEvent != null) {
					getContactListSMSEvent (data);
				}
		}


		public void contactListEMAIL (string data)
		{
				if (getContactListEMAILEvent != null) {
					getContactListEMAILEvent (data);
				}
		}

		public void smsFinishedWithResult (string data)
		{
				if (smsFinishedEvent != null) {
					smsFinishedEvent (data);
				}
		}

		public void emailFinishedWithResult (string data)
		{
				if (emailFinishedEvent != null) {
					emailFinishedEvent (data);
				}
		}

		public void dismissingViewController ()
		{
				if (userCancelEvent != null) {
					userCancelEvent ();
				}
		}

		public void onRegister (string id)
		{
				if (onRegisterAndroidPush != null) {
					onRegisterAndroidPush (id);
				}
		}

		/// <summary>
		/// Both ad callbacks log and remove the ad. openTalnetroAdLink also opens the ad's link
		/// after removing it.
		/// </summary>
		public void onTalnetroAdClose(string data)
		{
				Debug.Log("CLOSE TALNETRO AD LINK " + data);
				TalnetroAdsManager.Instance.RemoveAd();
		}

		public void openTalnetroAdLink(string data)
		{
				Debug.Log("OPEN TALNETRO AD LINK!!!!!");
				TalnetroAdsManager.Instance.RemoveAd();
				TalnetroAdsManager.Instance.OpenTalnetroAdLink();
		}
}
