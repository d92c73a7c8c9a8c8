// Stand-in for UnityEngine.RectTransform (UI layout box): plain, deterministic, enough for the project's code to run.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		Vector2 _sizeDelta = new Vector2(100f, 100f);

		// Anchors are not modelled (all at the parent's centre), so the anchored position is the local x/y.
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 sizeDelta
		{
			get { return _sizeDelta; }
			set { _sizeDelta = value; }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			_sizeDelta = axis == Axis.Horizontal ? new Vector2(size, _sizeDelta.y) : new Vector2(_sizeDelta.x, size);
		}
	}
}
