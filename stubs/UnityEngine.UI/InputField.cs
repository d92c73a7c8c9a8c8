// Stand-in for UnityEngine.UI.InputField: text whose changes fire onValueChanged; SimulateType stands in for a user typing and leaving the field.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField] private string m_Text = "";

		private OnChangeEvent _onValueChanged = new OnChangeEvent();
		private SubmitEvent _onEndEdit = new SubmitEvent();

		public OnChangeEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public SubmitEvent onEndEdit
		{
			get { return _onEndEdit; }
			set { _onEndEdit = value; }
		}

		public string text
		{
			get { return m_Text; }
			set
			{
				string input = value ?? "";
				if (m_Text == input)
					return;
				m_Text = input;
				_onValueChanged.Invoke(m_Text);
			}
		}

		// Stand-in only (the host's "type"): an active, interactable field takes the text, then ends editing.
		public void SimulateType(string input)
		{
			if (!IsActive() || !IsInteractable())
				return;
			text = input;
			_onEndEdit.Invoke(m_Text);
		}
	}
}
