// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system, its selection and input module.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> _enabled = new List<EventSystem>();

		private GameObject _currentSelected;

		public static EventSystem current
		{
			get { return _enabled.Count > 0 ? _enabled[0] : null; }
			set
			{
				_enabled.Remove(value);
				if (value != null)
					_enabled.Insert(0, value);
			}
		}

		public GameObject currentSelectedGameObject
		{
			get { return _currentSelected; }
		}

		public BaseInputModule currentInputModule
		{
			// The input module beside the event system, while it is enabled.
			get
			{
				BaseInputModule module = GetComponent<BaseInputModule>();
				return module != null && module.IsActive() ? module : null;
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			_currentSelected = selected;
		}

		protected virtual void OnEnable()
		{
			_enabled.Add(this);
		}

		protected virtual void OnDisable()
		{
			_enabled.Remove(this);
		}
	}
}
