// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (engine object model): plain, deterministic, enough for the project's code to run.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject attachedTo;

		/// <summary>
		/// Reading this on a destroyed component still gives the object it was on in this stub,
		/// where Unity throws a MissingReferenceException.
		/// </summary>
		public GameObject gameObject
		{
			get { return attachedTo; }
			internal set { attachedTo = value; }
		}

		public Transform transform
		{
			get { return attachedTo.transform; }
		}

		public override string name
		{
			get { return attachedTo.name; }
			set { attachedTo.name = value; }
		}

		public bool CompareTag(string tag)
		{
			return attachedTo.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return attachedTo.GetComponent<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return attachedTo.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return attachedTo.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return attachedTo.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return attachedTo.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				Lifecycle.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return _enabled && !destroyed && attachedTo != null && attachedTo.activeInHierarchy; }
		}
	}
}
