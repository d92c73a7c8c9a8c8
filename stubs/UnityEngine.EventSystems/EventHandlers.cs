// Stand-in for UnityEngine.EventSystems (pointer handler interfaces and PointerEventData).
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public class PointerEventData
	{
		// The project reads nothing from the event; the system it came from is not kept.
		public PointerEventData(EventSystem eventSystem)
		{
		}
	}
}
