// Stand-in for UnityEngine.UI.ScrollRect: scroll direction and normalized scroll position (0..1 on each axis).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private Vector2 m_NormalizedPosition;

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		/// <summary>
		/// Stored only, not derived from content as Unity computes it.
		/// </summary>
		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set { m_NormalizedPosition = new Vector2(Clamp01(value.x), Clamp01(value.y)); }
		}

		private static float Clamp01(float v)
		{
			return System.Math.Min(System.Math.Max(v, 0f), 1f);
		}
	}
}
