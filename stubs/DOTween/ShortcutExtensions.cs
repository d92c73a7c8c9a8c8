// Stand-in for DOTween (DG.Tweening.ShortcutExtensions): tweens of a Transform's or Rigidbody2D's position, rotation and scale.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		// DOTween's defaults for a shake: 10 shakes a second, each turning up to 90 degrees from the last, fading out.
		private const int ShakesPerSecond = 10;
		private const float ShakeRandomness = 90f;
		/// <summary>
		/// With a fixed seed, shakes repeat the same pattern on every run, whereas DOTween draws
		/// them from UnityEngine.Random.
		/// </summary>
		private static readonly System.Random _shakeRandom = new System.Random(1);

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			return TweenManager.Add(new Tweener(target, duration,
				() => from = target.position,
				e => target.position = from + (endValue - from) * e,
				() => Vector3.Distance(from, endValue)));
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping)
		{
			float from = 0f;
			return TweenManager.Add(new Tweener(target, duration,
				() => from = target.position.x,
				e =>
				{
					Vector3 p = target.position;
					p.x = Snap(from + (endValue - from) * e, snapping);
					target.position = p;
				},
				() => Math.Abs(endValue - from)));
		}

		/// <summary>
		/// This moves the body's transform directly and drops snapping. DOTween's Rigidbody2D
		/// shortcut moves through Rigidbody2D.MovePosition and takes a snapping flag.
		/// </summary>
		public static Tweener DOMoveX(this Rigidbody2D target, float endValue, float duration)
		{
			return target.transform.DOMoveX(endValue, duration, false);
		}

		// Turns each axis the short way round.
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			Vector3 turn = Vector3.zero;
			return TweenManager.Add(new Tweener(target, duration,
				() =>
				{
					from = target.localEulerAngles;
					turn = new Vector3(ShortTurn(from.x, endValue.x), ShortTurn(from.y, endValue.y), ShortTurn(from.z, endValue.z));
				},
				e => target.localEulerAngles = from + turn * e,
				() => Vector3.Distance(Vector3.zero, turn)));
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			Vector3 from = Vector3.one;
			Vector3 to = new Vector3(endValue, endValue, endValue);
			return TweenManager.Add(new Tweener(target, duration,
				() => from = target.localScale,
				e => target.localScale = from + (to - from) * e,
				() => Vector3.Distance(from, to)));
		}

		// Shakes the position in x and y about where it was, less and less, and ends where it began.
		public static Tweener DOShakePosition(this Transform target, float duration, float strength)
		{
			Vector3 from = Vector3.zero;
			int shakes = Math.Max(2, (int)(ShakesPerSecond * duration));
			Vector3[] offsets = new Vector3[shakes + 1];
			Tweener tweener = new Tweener(target, duration,
				() =>
				{
					from = target.position;
					float angle = (float)(_shakeRandom.NextDouble() * 360.0);
					for (int i = 1; i < shakes; i++)
					{
						float reach = strength * (1f - (float)(i - 1) / shakes);
						double rad = angle * Math.PI / 180.0;
						offsets[i] = new Vector3((float)Math.Cos(rad) * reach, (float)Math.Sin(rad) * reach, 0f);
						angle += 180f + (float)(_shakeRandom.NextDouble() * 2.0 - 1.0) * ShakeRandomness;
					}
				},
				e =>
				{
					float along = Math.Max(0f, Math.Min(1f, e)) * shakes;
					int i = Math.Min((int)along, shakes - 1);
					target.position = from + offsets[i] + (offsets[i + 1] - offsets[i]) * (along - i);
				},
				() => 0f);
			tweener.ease = Ease.Linear;
			return TweenManager.Add(tweener);
		}

		// The angle, -180..180, that turns a to b.
		private static float ShortTurn(float a, float b)
		{
			float d = (b - a) % 360f;
			if (d > 180f)
				d -= 360f;
			else if (d < -180f)
				d += 360f;
			return d;
		}

		private static float Snap(float value, bool snapping)
		{
			return snapping ? (float)Math.Round(value) : value;
		}
	}
}
