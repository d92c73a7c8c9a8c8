// Stand-in for UnityEngine.Camera: an orthographic camera looking down +Z at the whole screen; it also tells renderers when they enter or leave Camera.main's view.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float _orthographicSize = 5f;
		Color _backgroundColor = new Color(0.192156866f, 0.3019608f, 0.474509805f, 0f);

		/// <summary>The first enabled, active Camera tagged "MainCamera"; else the first enabled, active Camera; else null.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in EngineLoop.AllGameObjects)
				{
					if (go == null || !go.activeInHierarchy)
						continue;
					Camera cam = go.GetComponent<Camera>();
					if (cam == null || !cam.enabled)
						continue;
					if (go.CompareTag("MainCamera"))
						return cam;
					if (first == null)
						first = cam;
				}
				return first;
			}
		}

		public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
		public Color backgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// half extents of the view in world units
		internal Vector2 HalfView { get { return new Vector2(_orthographicSize * aspect, _orthographicSize); } }

		// viewport (0..1, 0..1, distance from the camera) -> world
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			Vector2 half = HalfView;
			return new Vector3(c.x + (position.x - 0.5f) * 2f * half.x, c.y + (position.y - 0.5f) * 2f * half.y, c.z + position.z);
		}

		// world -> screen pixels (z: distance from the camera)
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			Vector2 half = HalfView;
			float vx = (position.x - c.x) / (2f * half.x) + 0.5f;
			float vy = (position.y - c.y) / (2f * half.y) + 0.5f;
			return new Vector3(vx * Screen.width, vy * Screen.height, position.z - c.z);
		}

		// screen pixels (z: distance from the camera) -> world
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		// Is this world-space box inside the view (touching counts)?
		internal bool Sees(Vector2 min, Vector2 max)
		{
			Vector3 c = transform.position;
			Vector2 half = HalfView;
			return max.x >= c.x - half.x && min.x <= c.x + half.x && max.y >= c.y - half.y && min.y <= c.y + half.y;
		}
	}
}
