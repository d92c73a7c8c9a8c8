// Stand-in for Unity Ads (UnityEngine.Advertisements), initialized by the engine as the Ads service does: Show plays a
// video of VideoSeconds game-seconds on the simulated clock and reports Finished; while one plays, another Show fails.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		const float VideoSeconds = 3f;

		static bool _showing;
		static Action<ShowResult> _resultCallback;
		static float _endTime;

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Action<ShowResult> callback = showOptions == null ? null : showOptions.resultCallback;
			if (_showing)
			{
				Debug.Log("Unity Ads: " + placementId + " not shown, an ad is already showing");
				if (callback != null) callback(ShowResult.Failed);
				return;
			}

			Debug.Log("Unity Ads: playing " + placementId);
			_showing = true;
			_resultCallback = callback;
			_endTime = Time.time + VideoSeconds;
			// Removing first keeps exactly one subscription, also after the engine loop was reset.
			EngineLoop.Update -= Tick;
			EngineLoop.Update += Tick;
		}

		static void Tick()
		{
			if (Time.time < _endTime)
			{
				return;
			}
			EngineLoop.Update -= Tick;
			_showing = false;
			Debug.Log("Unity Ads: video finished");
			if (_resultCallback != null) _resultCallback(ShowResult.Finished);
		}
	}
}
