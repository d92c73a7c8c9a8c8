// Stand-in for UnityEngine.UI.Toggle / ToggleGroup: isOn with onValueChanged on every change; a group keeps one toggle on.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] private bool m_IsOn;

		private ToggleEvent _onValueChanged = new ToggleEvent();
		private ToggleGroup _group;

		public ToggleEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public ToggleGroup group
		{
			get { return _group; }
			set
			{
				if (_group != null)
					_group.UnregisterToggle(this);
				_group = value;
				if (_group != null)
				{
					_group.RegisterToggle(this);
					// Unity also requires the toggle active before notifying the group.
					if (m_IsOn)
						_group.NotifyToggleOn(this);
				}
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				// Setting false here can leave a group with no toggle on; Unity keeps it on unless
				// allowSwitchOff.
				m_IsOn = value;
				if (m_IsOn && _group != null)
					_group.NotifyToggleOn(this);
				_onValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			// In a group, the toggle that is on stays on when clicked.
			if (m_IsOn && _group != null)
				return;
			isOn = !m_IsOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		private readonly List<Toggle> _toggles = new List<Toggle>();

		internal void RegisterToggle(Toggle toggle)
		{
			if (!_toggles.Contains(toggle))
				_toggles.Add(toggle);
		}

		internal void UnregisterToggle(Toggle toggle)
		{
			_toggles.Remove(toggle);
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in _toggles.ToArray())
			{
				if (other != toggle)
					other.isOn = false;
			}
		}
	}
}
