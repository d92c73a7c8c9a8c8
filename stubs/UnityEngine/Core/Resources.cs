// Stand-in for UnityEngine.Resources: reads the files under Resources.Root (src/Resources copied to the output)
// and hands out the prefabs that the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static partial class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
		static readonly string[] TextExtensions = { "", ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] AudioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
		static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
		static string _root;

		public static string Root
		{
			get { return _root ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { _root = value; }
		}

		// A prefab (or any asset) that Load returns for this path; a GameObject leaves the scene and becomes an asset:
		// it gets no messages and is not found by Find. Build it under an inactive parent so that its scripts don't wake.
		public static void Register(string path, Object asset)
		{
			registered[path] = asset;
			GameObject go = asset as GameObject;
			if (go == null) return;
			bool wasActive = go.activeInHierarchy;
			Transform t = go.transform;
			if (t.parentTransform != null) t.parentTransform.children.Remove(t);
			t.parentTransform = null;
			go.isAsset = true;
			Lifecycle.HierarchyActivityChanged(go, wasActive);
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (registered.TryGetValue(path, out asset))
				return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
			var key = (path, systemTypeInstance);
			if (loaded.TryGetValue(key, out asset)) return asset;
			asset = LoadFile(path, systemTypeInstance);
			if (asset != null) loaded[key] = asset;
			return asset;
		}

		static Object LoadFile(string path, Type type)
		{
			string full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full), fileName = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == fileName || Path.GetFileName(f) == fileName).ToArray();
			foreach (string file in files)
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				if (Path.GetFileName(file) == fileName) ext = "";
				if (TextExtensions.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset)))
					return new TextAsset(fileName, File.ReadAllBytes(file));
				if (AudioExtensions.Contains(ext) && type.IsAssignableFrom(typeof(AudioClip)))
					return AudioClip.Create(fileName, 0, 1, 44100, false); // silent: nothing is played
				if (ImageExtensions.Contains(ext) && (type.IsAssignableFrom(typeof(Texture2D)) || type == typeof(Sprite)))
				{
					// a blank image of the file's size (Unity imports an image as a texture, or a sprite over all of it)
					Texture2D texture = new Texture2D(2, 2);
					if (!texture.LoadImage(File.ReadAllBytes(file))) continue;
					texture.name = fileName;
					if (type != typeof(Sprite)) return texture;
					return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
				}
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var key in loaded.Where(p => p.Value == (object)assetToUnload).Select(p => p.Key).ToList())
				loaded.Remove(key);
		}

		// Nothing here holds memory worth freeing except the loaded-file cache, which is dropped.
		public static AsyncOperation UnloadUnusedAssets()
		{
			loaded.Clear();
			AsyncOperation op = new AsyncOperation();
			op.done = true;
			return op;
		}

		internal static void Clear()
		{
			registered.Clear();
			loaded.Clear();
		}
	}
}
