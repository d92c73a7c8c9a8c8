// Stand-in for UnityEngine.UI.Slider: value kept within minValue..maxValue; onValueChanged on every change.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private float m_Value;

		private SliderEvent _onValueChanged = new SliderEvent();

		public SliderEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public float minValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; Set(m_Value); }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; Set(m_Value); }
		}

		public float value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		private void Set(float input)
		{
			// If minValue exceeds maxValue this yields maxValue (5, 1, input 3 gives 1); Unity's
			// clamp yields 5.
			float clamped = System.Math.Min(System.Math.Max(input, m_MinValue), m_MaxValue);
			if (m_Value == clamped)
				return;
			m_Value = clamped;
			_onValueChanged.Invoke(m_Value);
		}
	}
}
