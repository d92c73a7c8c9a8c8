// Stand-in for the native Android bridge (UnityEngine.AndroidJavaObject/AndroidJavaClass and the app's Java plug-ins
// com.talnetro.unitybridge.UnityBridge, com.fenletra.winrplatformbridge.PlatformBridge, com.unity3d.player.UnityPlayer):
// answers as those plug-ins would on this machine, calling back into the app as UnitySendMessage("NativeManager", method, arg) does.
// Contacts come from contacts.json under Application.persistentDataPath (else Resources "contacts"); SMS and e-mail report "Sent".
// The device user's answers come from native.json there, when a run wants them: {"alert":"1"} accepts native alerts (else "0",
// dismissed), {"notifications":false} has the app's notifications switched off (else on).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		const string UnityBridge = "com.talnetro.unitybridge.UnityBridge";
		const string PlatformBridge = "com.fenletra.winrplatformbridge.PlatformBridge";
		const string Activity = "com.unity3d.player.UnityPlayerActivity";
		const string PackageManager = "android.content.pm.PackageManager";
		const string JavaList = "java.util.List";
		const string Receiver = "NativeManager";

		static readonly List<KeyValuePair<string, string>> _pending = new List<KeyValuePair<string, string>>();

		protected readonly string _className;
		readonly List<AndroidJavaObject> _items;

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
		}

		AndroidJavaObject(string className, List<AndroidJavaObject> items)
		{
			_className = className;
			_items = items;
		}

		internal static AndroidJavaObject Of(string className)
		{
			return new AndroidJavaObject(className, (List<AndroidJavaObject>)null);
		}

		public void Dispose()
		{
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return (T)Invoke(methodName, args);
		}

		public T Get<T>(string fieldName)
		{
			throw NoSuch(fieldName);
		}

		protected Exception NoSuch(string member)
		{
			return new InvalidOperationException("java.lang.NoSuchMethodError: no " + member + " in " + _className);
		}

		object Invoke(string method, object[] args)
		{
			switch (_className + "." + method)
			{
				// --- the app's bridge plug-in ---
				case UnityBridge + ".AlertMessage":
					// the native alert is answered as native.json says; dismissed when nobody is at the device to accept it
					Reply("alertTrueFalse", Answer("alert", "0"));
					return null;
				case UnityBridge + ".InitNotication":
					// the push token this device registers with
					return "push-" + SystemInfo.deviceUniqueIdentifier;
				case UnityBridge + ".IsNoticationEnabled":
					return Answer("notifications", "true") == "true";
				case UnityBridge + ".CanSendFBMessage":
				case UnityBridge + ".CanSendWhatsAppMessage":
					// neither Messenger nor WhatsApp is installed here
					return false;
				case UnityBridge + ".SendFBMessage":
					Reply("sendFBMessage", "error");
					return null;
				case UnityBridge + ".SendWhatsAppMessage":
					// WhatsApp is not installed: the plug-in opens nothing and reports nothing
					return null;
				case UnityBridge + ".AskForContactSMS":
					Reply("contactListSMS", Contacts("phones"));
					return null;
				case UnityBridge + ".AskForContactEMAIL":
					Reply("contactListEMAIL", Contacts("emails"));
					return null;
				case UnityBridge + ".SendSMSMessage":
					Debug.Log("SMS to " + Arg(args, 1) + ": " + Arg(args, 0));
					Reply("smsFinishedWithResult", "Sent");
					return null;
				case UnityBridge + ".SendEmailMessage":
					Debug.Log("E-mail to " + Arg(args, 2) + ": " + Arg(args, 1));
					Reply("emailFinishedWithResult", "Sent");
					return null;

				// --- the platform plug-in: the video ad plays through and closes ---
				case PlatformBridge + ".ShowVideoAd":
					Debug.Log("Video ad: playing " + Arg(args, 1) + (File.Exists(Arg(args, 1)) ? "" : " (no such file)"));
					Reply("onTalnetroAdClose", string.Empty);
					return null;
				case PlatformBridge + ".ResumeTalnetroVideoAd":
					Reply("onTalnetroAdClose", string.Empty);
					return null;

				// --- Android itself: no Android packages are installed on this machine ---
				case Activity + ".getPackageManager":
					return Of(PackageManager);
				case PackageManager + ".getInstalledPackages":
					return new AndroidJavaObject(JavaList, new List<AndroidJavaObject>());
				case JavaList + ".size":
					return _items.Count;
				case JavaList + ".get":
					return _items[Convert.ToInt32(args[0])];
			}
			throw NoSuch(method);
		}

		static string Arg(object[] args, int i)
		{
			return args != null && i < args.Length && args[i] != null ? args[i].ToString() : "";
		}

		// The device user's answer from native.json under persistentDataPath, or the given default.
		static string Answer(string key, string fallback)
		{
			string file = Path.Combine(Application.persistentDataPath, "native.json");
			if (!File.Exists(file))
				return fallback;
			JToken value = JObject.Parse(File.ReadAllText(file))[key];
			return value == null ? fallback : value.ToString().ToLowerInvariant();
		}

		/// <summary>
		/// The contact list as the plug-in sends it: [{"fName","lName","phones"|"emails":[...]}] for the contacts that have
		/// that kind of address, "[]" when there are none, "error" when the address book can't be read.
		/// </summary>
		static string Contacts(string kind)
		{
			string json = null;
			string file = Path.Combine(Application.persistentDataPath, "contacts.json");
			if (File.Exists(file))
			{
				json = File.ReadAllText(file);
			}
			else
			{
				TextAsset asset = Resources.Load<TextAsset>("contacts");
				if (asset != null)
					json = asset.text;
			}
			if (string.IsNullOrEmpty(json))
				return "[]";

			JArray result = new JArray();
			try
			{
				foreach (JToken contact in JArray.Parse(json))
				{
					JArray addresses = contact[kind] as JArray;
					if (addresses == null || addresses.Count == 0)
						continue;
					JObject entry = new JObject();
					entry["fName"] = (string)contact["fName"] ?? " ";
					entry["lName"] = (string)contact["lName"] ?? " ";
					entry[kind] = addresses;
					result.Add(entry);
				}
			}
			catch (Newtonsoft.Json.JsonException)
			{
				return "error";
			}
			return result.Count == 0 ? "[]" : result.ToString(Newtonsoft.Json.Formatting.None);
		}

		// UnitySendMessage: delivered on the main thread at the next frame's Update
		static void Reply(string method, string arg)
		{
			_pending.Add(new KeyValuePair<string, string>(method, arg));
			EngineLoop.Update -= Deliver;
			EngineLoop.Update += Deliver;
		}

		static void Deliver()
		{
			EngineLoop.Update -= Deliver;
			KeyValuePair<string, string>[] replies = _pending.ToArray();
			_pending.Clear();
			foreach (KeyValuePair<string, string> r in replies)
			{
				GameObject receiver = GameObject.Find(Receiver);
				if (receiver != null)
					receiver.SendMessage(r.Key, r.Value, SendMessageOptions.DontRequireReceiver);
				else
					Debug.LogError("UnitySendMessage: no GameObject named " + Receiver + " for " + r.Key);
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			// the plug-ins' singletons
			if (methodName == "instance" && (_className == "com.talnetro.unitybridge.UnityBridge" || _className == "com.fenletra.winrplatformbridge.PlatformBridge"))
				return (T)(object)Of(_className);
			throw NoSuch(methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (_className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
				return (T)(object)Of("com.unity3d.player.UnityPlayerActivity");
			throw NoSuch(fieldName);
		}
	}
}
