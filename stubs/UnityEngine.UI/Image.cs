// Stand-in for UnityEngine.UI.Image: a sprite shown in a rect.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		// Sizes the rect to the sprite's pixel size (a canvas of 100 reference pixels per unit).
		public void SetNativeSize()
		{
			if (m_Sprite == null)
				return;
			Rect r = m_Sprite.rect;
			// Unity divides by pixelsPerUnit.
			rectTransform.sizeDelta = new Vector2(r.width, r.height);
		}
	}
}
