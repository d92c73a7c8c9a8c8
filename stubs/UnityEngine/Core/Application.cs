// Stand-in for UnityEngine.Application: the device the app believes it runs on, and its folders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static readonly List<string> openedURLs = new List<string>();

		// TALNETRO_DATA overrides the folder, so tests and runs can start clean.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("TALNETRO_DATA");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".talnetro", "BigTime");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(persistentDataPath, "cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
		}

		// Android: every caller only tells OSXEditor (canned editor answers) from a device, and the app is
		// an Android build (its native bridge is AndroidJavaObject), so it runs its device path.
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		// The app's server is reached on this machine (TALNETRO_SERVER), which is always reachable.
		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		// Frames run on the simulated clock (EngineLoop.FrameTime), so the target is only remembered.
		public static int targetFrameRate { get; set; } = -1;

		// Nothing is opened; the URLs are kept in order for whoever checks them.
		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
		}

		public static IReadOnlyList<string> OpenedURLs
		{
			get { return openedURLs; }
		}

		// The app has one scene: loading a level has nothing to load and completes at once.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		IPhonePlayer = 8,
		Android = 11
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}
}
