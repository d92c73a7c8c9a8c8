// Stand-in for DOTween (DG.Tweening.Sequence): a timeline of tweens, intervals and callbacks played in order.
using System.Collections.Generic;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		private class Item
		{
			public float time;
			public Tween tween;
			public TweenCallback callback;
			public bool fired;
		}

		private readonly List<Item> _items = new List<Item>();
		private int _loopIndex;

		internal Sequence()
		{
			ease = Ease.Linear;
			duration = 0f;
		}

		internal void AddTween(Tween tween)
		{
			TweenManager.Nest(tween);
			tween.owner = this;
			if (tween.loops < 0)
				tween.loops = 1;
			_items.Add(new Item { time = duration, tween = tween });
			duration += tween.FullDuration;
		}

		internal void AddInterval(float interval)
		{
			duration += interval;
		}

		internal void AddCallback(TweenCallback callback)
		{
			_items.Add(new Item { time = duration, callback = callback });
		}

		// A sequence reads no start value; its tweens read theirs when the sequence reaches them.
		internal override void Startup()
		{
		}

		internal override void Apply(int loopIndex, float loopPosition)
		{
			while (_loopIndex < loopIndex)
			{
				// Finish the loop that ended, then start the next one from the beginning.
				PlayTo(duration);
				if (!active)
					return;
				RewindItems();
				_loopIndex++;
			}
			PlayTo(loopPosition);
		}

		private void PlayTo(float position)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				Item item = _items[i];
				if (!active)
					return;
				if (position < item.time)
					break;
				if (item.callback != null)
				{
					if (!item.fired)
					{
						item.fired = true;
						item.callback();
					}
				}
				else
				{
					float target = System.Math.Min(position - item.time, item.tween.FullDuration);
					if (target > item.tween.Position || item.tween.Position == 0f)
						item.tween.Advance(target - item.tween.Position);
				}
			}
		}

		internal override void Rewind()
		{
			base.Rewind();
			_loopIndex = 0;
			RewindItems();
		}

		// Last to first, so that of two tweens on one value the earlier one's start value is shown.
		private void RewindItems()
		{
			for (int i = _items.Count - 1; i >= 0; i--)
			{
				_items[i].fired = false;
				if (_items[i].tween != null)
					_items[i].tween.Rewind();
			}
		}

		internal override void Kill()
		{
			base.Kill();
			foreach (Item item in _items)
			{
				if (item.tween != null)
					item.tween.Kill();
			}
		}
	}
}
