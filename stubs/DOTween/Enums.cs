// Stand-in for DOTween (DG.Tweening): ease and loop kinds, the tween callback type, and the ease curves.
using System;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// This stub has three of DOTween's many eases.
	/// </summary>
	public enum Ease
	{
		Linear,
		OutQuad,
		InOutBack
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	internal static class EaseCurve
	{
		private const float Overshoot = 1.70158f;

		// Progress (0..1 of a loop) to eased progress; InOutBack goes a little past both ends.
		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.InOutBack:
					float s = Overshoot * 1.525f;
					float u = t * 2f;
					if (u < 1f)
						return 0.5f * (u * u * ((s + 1f) * u - s));
					u -= 2f;
					return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
				default:
					return t;
			}
		}
	}
}
