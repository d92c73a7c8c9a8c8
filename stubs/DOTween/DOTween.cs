// Stand-in for DOTween (DG.Tweening.DOTween, DOVirtual): creating sequences and delayed calls.
namespace DG.Tweening
{
	public static class DOTween
	{
		public static Sequence Sequence()
		{
			return TweenManager.Add(new Sequence());
		}
	}

	public static class DOVirtual
	{
		public static Tween DelayedCall(float delay, TweenCallback callback)
		{
			Sequence s = DOTween.Sequence();
			s.AddInterval(delay);
			s.AddCallback(callback);
			return s;
		}
	}
}
