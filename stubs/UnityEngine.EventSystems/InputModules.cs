// Stand-in for UnityEngine.EventSystems input modules (BaseInputModule, StandaloneInputModule).
namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
	}

	/// <summary>
	/// Sends no pointer events, unlike Unity's module.
	/// </summary>
	public class StandaloneInputModule : BaseInputModule
	{
	}
}
