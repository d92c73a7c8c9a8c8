using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that is not a MonoBehaviour: web requests, server pings, waits on animators.
/// </summary>
public class TimeManager : MonoBehaviour
{
	private const float DEFAULT_PING_TIMEOUT = 5f;

	private static TimeManager _instance;

	public static TimeManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<TimeManager>();
				if (_instance == null)
				{
					GameObject go = new GameObject("TimeManager");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<TimeManager>();
				}
			}
			return _instance;
		}
	}

	public void AddTimer(IEnumerator routine)
	{
		StartCoroutine(routine);
	}

	#region Ping

	// Calls back true when the game server answers within the timeout (seconds of real time).
	public void StartPing(Action<bool> callback, float timeout = DEFAULT_PING_TIMEOUT)
	{
		StartCoroutine(Ping(callback, timeout));
	}

	private IEnumerator Ping(Action<bool> callback, float timeout)
	{
		WWW www = new WWW(NetworkCommunication._currenServer + "/wgr/rest");
		Stopwatch watch = Stopwatch.StartNew();
		while (!www.isDone && watch.Elapsed.TotalSeconds < timeout)
		{
			yield return null;
		}

		// Any HTTP answer, whatever its status, shows the server is reachable.
		bool answered = www.isDone && (string.IsNullOrEmpty(www.error) || (www.responseHeaders != null && www.responseHeaders.Count > 0));
		www.Dispose();

		if (callback != null)
		{
			callback(answered);
		}
	}

	#endregion

	#region Animator

	// Calls back once the animator is in the state; with waitForEnd, once that state has also played through.
	public void AnimatorDelayed(Animator animator, string stateName, Action callback, bool waitForEnd = false)
	{
		StartCoroutine(WaitForState(animator, stateName, callback, waitForEnd));
	}

	private IEnumerator WaitForState(Animator animator, string stateName, Action callback, bool waitForEnd)
	{
		while (animator != null && !animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
		{
			yield return null;
		}

		while (waitForEnd && animator != null && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
		{
			yield return null;
		}

		if (callback != null)
		{
			callback();
		}
	}

	#endregion
}
