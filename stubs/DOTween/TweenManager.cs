// Stand-in for DOTween (DG.Tweening): the list of playing tweens, advanced by Time.deltaTime on each engine frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	internal static class TweenManager
	{
		private static readonly List<Tween> _tweens = new List<Tween>();

		internal static T Add<T>(T tween) where T : Tween
		{
			_tweens.Add(tween);
			// Removing first keeps exactly one subscription, also after the engine loop was reset.
			EngineLoop.Update -= Tick;
			EngineLoop.Update += Tick;
			return tween;
		}

		// A tween put in a Sequence is played by the Sequence, not from here.
		internal static void Nest(Tween tween)
		{
			_tweens.Remove(tween);
		}

		// Drops every tween without callbacks (EngineLoop.Reset).
		internal static void Clear()
		{
			foreach (Tween tween in _tweens.ToArray())
				tween.Kill();
			_tweens.Clear();
		}

		private static void Tick()
		{
			float deltaTime = Time.deltaTime;
			foreach (Tween tween in _tweens.ToArray())
			{
				if (tween.active && tween.isPlaying)
					tween.Advance(deltaTime);
			}
			_tweens.RemoveAll(t => !t.active);
		}
	}
}
