// Stand-in for DOTween (DG.Tweening.Tweener): moves one value of a target from its start value to an end value.
using System;

namespace DG.Tweening
{
	public class Tweener : Tween
	{
		private readonly UnityEngine.Object _target;
		private readonly Action _readStart;
		private readonly Action<float> _set;
		private readonly Func<float> _distance;
		private readonly float _durationOrSpeed;

		// readStart takes the start value; set shows eased progress (0 = start, 1 = end); distance is for speed-based tweens.
		internal Tweener(UnityEngine.Object target, float durationOrSpeed, Action readStart, Action<float> set, Func<float> distance)
		{
			_target = target;
			_durationOrSpeed = durationOrSpeed;
			_readStart = readStart;
			_set = set;
			_distance = distance;
			duration = durationOrSpeed;
		}

		internal override void Startup()
		{
			if (TargetGone())
				return;
			_readStart();
			if (speedBased)
				duration = _durationOrSpeed > 0f ? _distance() / _durationOrSpeed : float.PositiveInfinity;
		}

		internal override void Apply(int loopIndex, float loopPosition)
		{
			if (TargetGone())
				return;
			float t = duration > 0f ? loopPosition / duration : 1f;
			if (loopType == LoopType.Yoyo && loopIndex % 2 == 1)
				t = 1f - t;
			_set(EaseCurve.Evaluate(ease, t));
		}

		internal override void Rewind()
		{
			base.Rewind();
			if (Started)
				Apply(0, 0f);
		}

		// A tween whose target was destroyed is killed quietly, as DOTween's safe mode does.
		private bool TargetGone()
		{
			if (_target != null)
				return false;
			Kill();
			return true;
		}
	}
}
