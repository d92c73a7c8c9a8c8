// Stand-in for UnityEngine renderers and images (TextAnchor, Renderer, SpriteRenderer, Sprite, Texture, Texture2D, TextMesh, CanvasGroup, CanvasRenderer, Gizmos): nothing is drawn; sizes, colours and visibility are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperCenter = 1
	}

	public class Texture : Object
	{
		protected int _width;
		protected int _height;

		public virtual int width { get { return _width; } }
		public virtual int height { get { return _height; } }
	}

	/// <summary>A blank image: only its size is known.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			_width = width;
			_height = height;
		}

		/// <summary>Takes the size from PNG or JPEG data (the pixels are not kept). False when the data is neither.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h))
				return false;
			_width = w;
			_height = h;
			return true;
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null)
				return false;
			// PNG: signature, then the IHDR chunk: width and height big-endian at 16 and 20
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			// JPEG: walk the segments to a start-of-frame marker (C0..CF except C4, C8, CC)
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					int marker = d[i + 1];
					if (marker == 0xFF) { i++; continue; }
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public sealed class Sprite : Object
	{
		Texture2D _texture;
		Rect _rect;
		float _pixelsPerUnit = 100f;

		public Texture2D texture { get { return _texture; } }
		public Rect rect { get { return _rect; } }

		// size in world units
		internal Vector2 WorldSize { get { return new Vector2(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s._texture = texture;
			s._rect = rect;
			s._pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
			if (texture != null)
				s.name = texture.name;
			return s;
		}
	}

	public class Renderer : Component
	{
		static readonly List<Renderer> _all = new List<Renderer>();

		bool _enabled = true;
		int _sortingOrder;
		// 0: not yet seen by the camera check, 1: visible, 2: invisible
		int _visibility;

		public Renderer()
		{
			_all.Add(this);
			EngineLoop.LateUpdate -= CheckVisibility;
			EngineLoop.LateUpdate += CheckVisibility;
		}

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public int sortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }

		// world-space extent (axis-aligned; rotation ignored)
		internal virtual Vector2 WorldSize { get { return Vector2.zero; } }

		/// <summary>
		/// After LateUpdate: every enabled renderer in an active GameObject that entered Camera.main's view gets
		/// OnBecameVisible, and one that left it gets OnBecameInvisible (sent to its GameObject, as Unity does).
		/// </summary>
		static void CheckVisibility()
		{
			_all.RemoveAll(r => r == null);
			Camera cam = Camera.main;
			if (cam == null)
				return;
			foreach (Renderer r in _all.ToArray())
			{
				if (r == null)
					continue;
				if (!r._enabled || !r.gameObject.activeInHierarchy)
				{
					r._visibility = 0;
					continue;
				}
				Vector3 p = r.transform.position;
				Vector2 half = r.WorldSize * 0.5f;
				bool seen = cam.Sees(new Vector2(p.x - half.x, p.y - half.y), new Vector2(p.x + half.x, p.y + half.y));
				if (seen && r._visibility != 1)
				{
					r._visibility = 1;
					r.gameObject.SendMessage("OnBecameVisible", null, SendMessageOptions.DontRequireReceiver);
				}
				else if (!seen && r._visibility != 2)
				{
					bool wasVisible = r._visibility == 1;
					r._visibility = 2;
					if (wasVisible)
						r.gameObject.SendMessage("OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		Sprite _sprite;
		Color _color = Color.white;
		Vector2 _size;
		bool _sizeSet;

		public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
		public Color color { get { return _color; } set { _color = value; } }

		// drawn size in local units (sliced/tiled sprites); the sprite's own size until set
		public Vector2 size
		{
			get { return _sizeSet ? _size : (_sprite != null ? _sprite.WorldSize : Vector2.zero); }
			set { _size = value; _sizeSet = true; }
		}

		internal override Vector2 WorldSize
		{
			get
			{
				Vector2 s = size;
				Vector3 scale = transform.lossyScale;
				return new Vector2(Mathf.Abs(s.x * scale.x), Mathf.Abs(s.y * scale.y));
			}
		}
	}

	public class TextMesh : Component
	{
		string _text = "";
		public string text { get { return _text; } set { _text = value; } }
	}

	public sealed class CanvasGroup : Behaviour
	{
		float _alpha = 1f;
		bool _interactable = true;

		public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return _interactable; } set { _interactable = value; } }
	}

	public sealed class CanvasRenderer : Component
	{
		float _alpha = 1f;
		public void SetAlpha(float alpha) { _alpha = alpha; }
	}

	// Gizmos draw only in the editor's scene view, which the stand-in doesn't have: the colour is kept, lines go nowhere.
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
