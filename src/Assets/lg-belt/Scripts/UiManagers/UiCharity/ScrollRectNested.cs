using UnityEngine.UI;

namespace TALNETRO
{
	/// A vertical scroll view inside a horizontal pager (a charity's text inside the charity pages).
	public class ScrollRectNested : ScrollRect
	{
	}
}
