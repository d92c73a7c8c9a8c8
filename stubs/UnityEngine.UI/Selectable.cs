// Stand-in for UnityEngine.UI.Selectable: the base of interactive UI (interactable state, target graphic, animator).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		// Not serialized here: a field of a component type would be filled with a new child by the engine stand-in.
		private Graphic _targetGraphic;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		// As when the component is added in the editor, the target graphic is the Graphic on the same object.
		public Graphic targetGraphic
		{
			get
			{
				if (_targetGraphic == null)
					_targetGraphic = GetComponent<Graphic>();
				return _targetGraphic;
			}
			set { _targetGraphic = value; }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { _targetGraphic = value; }
		}

		public Animator animator
		{
			get { return GetComponent<Animator>(); }
		}

		// Interactable, and no enabled CanvasGroup on it or above it forbids interaction.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled && !group.interactable)
					return false;
			}
			return true;
		}
	}
}
