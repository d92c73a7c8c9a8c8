// Stand-in for DOTween (DG.Tweening.Tween): a tween's state and its playback on the simulated clock, loops included.
using System;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal object id;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = Ease.OutQuad;
		internal bool speedBased;
		internal TweenCallback onStart;
		internal TweenCallback onComplete;

		internal float duration;            // one loop, in seconds
		internal bool active = true;        // false once killed (a completed tween is killed too, unless it sits in a Sequence)
		internal bool isPlaying = true;
		internal bool isComplete;
		internal Sequence owner;

		private bool _started;
		private float _position;            // time played since the start, over all loops

		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
		}

		internal float Position
		{
			get { return _position; }
		}

		// Called once, when the tween first plays: tweeners read their start value here.
		internal abstract void Startup();

		// Shows the tween at a time inside one loop.
		internal abstract void Apply(int loopIndex, float loopPosition);

		internal void Advance(float deltaTime)
		{
			if (!active || isComplete)
				return;
			if (!_started)
			{
				_started = true;
				Startup();
				if (!active)
					return;
				if (onStart != null)
					onStart();
				if (!active)
					return;
			}
			_position += deltaTime;
			float full = FullDuration;
			if (_position >= full)
			{
				_position = full;
				Apply(loops - 1, duration);
				if (active)
					Complete();
				return;
			}
			if (duration <= 0f)
			{
				// An endless loop of no length rests at its end.
				Apply(0, 0f);
				return;
			}
			int index = (int)Math.Floor(_position / duration);
			Apply(index, _position - index * duration);
		}

		// Back to the start of the timeline without reading the start values again (a Sequence's new loop).
		internal virtual void Rewind()
		{
			_position = 0f;
			isComplete = false;
			isPlaying = true;
		}

		internal bool Started
		{
			get { return _started; }
		}

		private void Complete()
		{
			isComplete = true;
			isPlaying = false;
			if (owner == null)
				active = false;
			if (onComplete != null)
				onComplete();
		}

		internal virtual void Kill()
		{
			active = false;
			isPlaying = false;
		}
	}
}
