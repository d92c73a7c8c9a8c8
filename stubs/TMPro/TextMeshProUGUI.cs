// Stand-in for TMPro (TextMesh Pro): the project only imports the namespace; this type gives it a body.
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// Empty here; the real TextMeshProUGUI adds text and font members.
	/// </summary>
	public class TextMeshProUGUI : MaskableGraphic
	{
	}
}
