// Stand-in for UnityEngine.PlayerPrefs: kept in a JSON file under Application.persistentDataPath,
// written on every change so that a killed process keeps them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Entry
		{
			public string type;
			public string value;
		}

		static Dictionary<string, Entry> entries;
		static string loadedFrom;
		static DateTime loadedStamp;

		// The store of the current data folder, read again when the file was changed or removed from outside
		// (TALNETRO_DATA may point elsewhere, or be cleaned, between runs of the tests).
		static Dictionary<string, Entry> Store
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				DateTime stamp = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : DateTime.MinValue;
				if (entries == null || loadedFrom != file || loadedStamp != stamp)
				{
					entries = stamp != DateTime.MinValue
						? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(file)) ?? new Dictionary<string, Entry>()
						: new Dictionary<string, Entry>();
					loadedFrom = file;
					loadedStamp = stamp;
				}
				return entries;
			}
		}

		static void Write()
		{
			string temp = loadedFrom + ".tmp";
			File.WriteAllText(temp, JsonConvert.SerializeObject(entries, Formatting.Indented));
			File.Move(temp, loadedFrom, true);
			loadedStamp = File.GetLastWriteTimeUtc(loadedFrom);
		}

		static void Set(string key, string type, string value)
		{
			Store[key] = new Entry { type = type, value = value };
			Write();
		}

		// A key holds one value of one type; asked as another type it gives the default, as in Unity.
		static string Get(string key, string type)
		{
			Entry e;
			return Store.TryGetValue(key, out e) && e.type == type ? e.value : null;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, "int");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key, "float");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetString(string key, string value)
		{
			Set(key, "string", value ?? "");
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, "string") ?? defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Store.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Store.Remove(key)) Write();
		}
	}
}
