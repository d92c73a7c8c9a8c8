// Stand-in for UnityEngine.UI.Scrollbar: a scroll position from 0 to 1.
namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		[SerializeField] private float m_Value;

		public float value
		{
			get { return m_Value; }
			// Raises no onValueChanged, unlike Unity.
			set { m_Value = System.Math.Min(System.Math.Max(value, 0f), 1f); }
		}
	}
}
