/*
 * Keeps downloaded bundles in a static dictionary keyed by URL and version, so the same URL at
 * another version is a separate entry. DownloadAssetBundle and LoadObject are coroutines that the
 * caller must run. They report through LoaderProgress, LoadedObject and the OnFailed event rather
 * than return values, and those are shared by every running load. Unload frees a bundle and drops
 * its entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// Downloads, keeps and unloads the asset bundles of the platform (games, dialog images, daily bonus).
public static class AssetBundleManager
{
	public static event Action OnFailed;

	public static UnityEngine.Object LoadedObject;
	public static float LoaderProgress;

	private static Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();

	private static string GetKey(AssetInfo info, int version)
	{
		// Example: URL "u" at version 3 gives key "u#3".
		return info.Url + "#" + version;
	}

	public static AssetBundle GetAssetBundle(AssetInfo info, int version)
	{
		AssetBundle bundle;
		if (_bundles.TryGetValue(GetKey(info, version), out bundle))
		{
			return bundle;
		}
		return null;
	}

	public static AssetBundle[] GetAssetBundles(AssetInfo[] infos, int version)
	{
		AssetBundle[] bundles = new AssetBundle[infos.Length];
		for (int i = 0; i < infos.Length; i++)
		{
			bundles[i] = GetAssetBundle(infos[i], version);
			if (bundles[i] == null)
			{
				// Any missing bundle makes the whole result null.
				return null;
			}
		}
		return bundles;
	}

	public static IEnumerator DownloadAssetBundle(AssetInfo info, int version)
	{
		LoaderProgress = 0f;

		if (GetAssetBundle(info, version) == null)
		{
			WWW www = new WWW(info.Url);
			while (!www.isDone)
			{
				// Capped at 0.99 so that 1 means the bundle is stored.
				LoaderProgress = Mathf.Min(www.progress, 0.99f);
				yield return null;
			}

			// On failure nothing is stored, progress resets to 0 and OnFailed fires.
			if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
			{
				www.Dispose();
				LoaderProgress = 0f;
				if (OnFailed != null)
				{
					OnFailed();
				}
				yield break;
			}

			_bundles[GetKey(info, version)] = www.assetBundle;
			www.Dispose();
		}

		LoaderProgress = 1f;
	}

	public static IEnumerator DownloadAssetBundles(AssetInfo[] infos, int version)
	{
		for (int i = 0; i < infos.Length; i++)
		{
			yield return DownloadAssetBundle(infos[i], version);
			if (GetAssetBundle(infos[i], version) == null)
			{
				// The first failure stops the remaining downloads.
				yield break;
			}
		}
	}

	public static IEnumerator LoadObject<T>(AssetInfo info, int version, string name) where T : UnityEngine.Object
	{
		LoaderProgress = 0f;
		LoadedObject = null;

		AssetBundle bundle = GetAssetBundle(info, version);
		if (bundle == null)
		{
			yield return DownloadAssetBundle(info, version);
			bundle = GetAssetBundle(info, version);
			if (bundle == null)
			{
				yield break;
			}
		}

		// LoadedObject stays null if the bundle could not be obtained.
		LoadedObject = bundle.LoadAsset(name, typeof(T));
		LoaderProgress = 1f;
	}

	public static void Unload(AssetInfo info, int version, bool unloadAll)
	{
		string key = GetKey(info, version);
		AssetBundle bundle;
		if (_bundles.TryGetValue(key, out bundle))
		{
			// unloadAll is passed straight to AssetBundle.Unload.
			bundle.Unload(unloadAll);
			_bundles.Remove(key);
		}
	}
}
