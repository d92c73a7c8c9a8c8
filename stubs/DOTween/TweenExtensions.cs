// Stand-in for DOTween (DG.Tweening.TweenExtensions): control of a tween; each accepts a null tween, as DOTween's safe mode does.
using System.Collections;

namespace DG.Tweening
{
	public static class TweenExtensions
	{
		/// <summary>
		/// DOTween's Kill also takes a complete flag; this stub has none.
		/// </summary>
		public static void Kill(this Tween t)
		{
			if (t != null)
				t.Kill();
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null)
				t.isPlaying = false;
			return t;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active && !t.isComplete)
				t.isPlaying = true;
			return t;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && t.active && t.isPlaying;
		}

		// Yield it in a coroutine: it ends when the tween completes or is killed.
		public static IEnumerator WaitForCompletion(this Tween t)
		{
			while (t != null && t.active && !t.isComplete)
				yield return null;
		}
	}
}
