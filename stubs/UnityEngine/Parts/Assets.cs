// Stand-in for UnityEngine.AssetBundle and Caching: bundles hold what they were built with; there is no download cache to clean.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly List<string> _scenePaths = new List<string>();
		readonly List<Object> _assets = new List<Object>();

		public string[] GetAllScenePaths()
		{
			return _scenePaths.ToArray();
		}

		// the first asset of that name that is of the type asked for; null when there is none
		public Object LoadAsset(string name, System.Type type)
		{
			foreach (Object asset in _assets)
				if (asset != null && asset.name == name && type.IsInstanceOfType(asset))
					return asset;
			return null;
		}

		// releases the bundle; with unloadAllLoadedObjects the assets taken from it are destroyed too
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object asset in _assets)
					if (asset != null)
						Destroy(asset);
			_assets.Clear();
			_scenePaths.Clear();
		}
	}

	public static class Caching
	{
		// Bundles are never cached on disk here, so the cache is always clean.
		public static bool CleanCache()
		{
			return true;
		}
	}
}
