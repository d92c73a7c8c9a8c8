// Stand-in for UnityEngine 2D physics (Rigidbody2D, Collider2D, BoxCollider2D, Collision2D, Physics2D): axis-aligned boxes (no rotation), gravity and
// velocity stepped on EngineLoop.FixedStep; solid boxes rest on each other (one free to turn slides off past an edge); enter/exit messages go to both objects.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode2D
	{
		Force = 0,
		Impulse = 1
	}

	[System.Flags]
	public enum RigidbodyConstraints2D
	{
		None = 0,
		FreezePositionX = 1,
		FreezePositionY = 2,
		FreezeRotation = 4,
		FreezePosition = 3,
		FreezeAll = 7
	}

	public sealed class Rigidbody2D : Component
	{
		Vector2 _velocity;
		float _angularVelocity;
		float _gravityScale = 1f;
		float _mass = 1f;
		bool _isKinematic;
		RigidbodyConstraints2D _constraints;

		public Rigidbody2D()
		{
			Physics2D.Track(this);
		}

		public Vector2 velocity
		{
			get { return _velocity; }
			set { _velocity = value; }
		}

		// degrees per second; boxes here stay axis-aligned, so it is kept but turns nothing
		public float angularVelocity { get { return _angularVelocity; } set { _angularVelocity = value; } }
		public float gravityScale { get { return _gravityScale; } set { _gravityScale = value; } }
		public float mass { get { return _mass; } set { _mass = value > 0.0001f ? value : 0.0001f; } }
		public bool isKinematic { get { return _isKinematic; } set { _isKinematic = value; } }
		public RigidbodyConstraints2D constraints { get { return _constraints; } set { _constraints = value; } }

		public bool freezeRotation
		{
			get { return (_constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
			set
			{
				if (value) _constraints |= RigidbodyConstraints2D.FreezeRotation;
				else _constraints &= ~RigidbodyConstraints2D.FreezeRotation;
			}
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (_isKinematic)
				return;
			if (mode == ForceMode2D.Impulse)
				_velocity += force / _mass;
			else
				_velocity += force / _mass * Time.fixedDeltaTime;
		}

		internal bool Dynamic { get { return !_isKinematic; } }
		internal bool FrozenX { get { return (_constraints & RigidbodyConstraints2D.FreezePositionX) != 0; } }
		internal bool FrozenY { get { return (_constraints & RigidbodyConstraints2D.FreezePositionY) != 0; } }

		internal void Integrate(Vector2 gravity, float dt)
		{
			if (Dynamic)
				_velocity += gravity * _gravityScale * dt;
			if (FrozenX) _velocity.x = 0f;
			if (FrozenY) _velocity.y = 0f;
			if (_velocity.x != 0f || _velocity.y != 0f)
				transform.position += (Vector3)(_velocity * dt);
		}
	}

	public class Collider2D : Behaviour
	{
		bool _isTrigger;
		Vector2 _offset;

		public Collider2D()
		{
			Physics2D.Track(this);
		}

		public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }
		public Vector2 offset { get { return _offset; } set { _offset = value; } }

		internal Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		// local box size before scale
		internal virtual Vector2 LocalSize { get { return Vector2.zero; } }

		internal void WorldBox(out Vector2 min, out Vector2 max)
		{
			Vector3 scale = transform.lossyScale;
			Vector3 p = transform.position;
			Vector2 c = new Vector2(p.x + _offset.x * scale.x, p.y + _offset.y * scale.y);
			Vector2 s = LocalSize;
			Vector2 half = new Vector2(Mathf.Abs(s.x * scale.x) * 0.5f, Mathf.Abs(s.y * scale.y) * 0.5f);
			min = c - half;
			max = c + half;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2 _size = Vector2.one;

		public Vector2 size { get { return _size; } set { _size = value; } }

		internal override Vector2 LocalSize { get { return _size; } }
	}

	/// <summary>What OnCollisionEnter2D/Exit2D receive: the other side of the contact.</summary>
	public class Collision2D
	{
		/// <summary>
		/// Only the other collider is kept, unlike Unity's Collision2D, which also reports the
		/// contact points and the relative velocity.
		/// </summary>
		readonly Collider2D _collider;

		internal Collision2D(Collider2D collider)
		{
			_collider = collider;
		}

		// the GameObject of the other collider's body (or of the collider when it has none)
		public GameObject gameObject
		{
			get
			{
				Rigidbody2D body = _collider.attachedRigidbody;
				return body != null ? body.gameObject : _collider.gameObject;
			}
		}
		public Transform transform { get { return gameObject.transform; } }
	}

	public static class Physics2D
	{
		// touching boxes closer than this stay in contact
		const float Skin = 0.01f;
		const int SolverPasses = 4;

		static Vector2 _gravity = new Vector2(0f, -9.81f);
		static readonly List<Rigidbody2D> _bodies = new List<Rigidbody2D>();
		static readonly List<Collider2D> _colliders = new List<Collider2D>();
		static Dictionary<Pair, bool> _contacts = new Dictionary<Pair, bool>(new PairComparer());

		public static Vector2 gravity { get { return _gravity; } set { _gravity = value; } }

		internal static void Track(Rigidbody2D body)
		{
			_bodies.Add(body);
			Hook();
		}

		internal static void Track(Collider2D collider)
		{
			_colliders.Add(collider);
			Hook();
		}

		static void Hook()
		{
			EngineLoop.FixedStep -= Step;
			EngineLoop.FixedStep += Step;
		}

		struct Box
		{
			public Collider2D collider;
			public Rigidbody2D body;
			public Vector2 min, max;
		}

		struct Pair
		{
			public Collider2D a, b;
			public Pair(Collider2D a, Collider2D b) { this.a = a; this.b = b; }
		}

		// unordered pair of colliders, by reference (destroyed objects compare equal to null in Unity's ==)
		sealed class PairComparer : IEqualityComparer<Pair>
		{
			public bool Equals(Pair p, Pair q)
			{
				return (ReferenceEquals(p.a, q.a) && ReferenceEquals(p.b, q.b)) || (ReferenceEquals(p.a, q.b) && ReferenceEquals(p.b, q.a));
			}
			public int GetHashCode(Pair p)
			{
				return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b);
			}
		}

		/// <summary>One physics step: integrate, push solid boxes apart, then send the enter/exit messages.</summary>
		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			_bodies.RemoveAll(b => b == null);
			_colliders.RemoveAll(c => c == null);

			foreach (Rigidbody2D body in _bodies.ToArray())
				if (body != null && body.gameObject.activeInHierarchy)
					body.Integrate(_gravity, dt);

			List<Box> boxes = LiveBoxes();
			for (int pass = 0; pass < SolverPasses; pass++)
			{
				bool moved = false;
				for (int i = 0; i < boxes.Count; i++)
					for (int j = i + 1; j < boxes.Count; j++)
						moved |= Separate(boxes, i, j);
				if (!moved)
					break;
			}

			Dictionary<Pair, bool> now = new Dictionary<Pair, bool>(new PairComparer());
			List<KeyValuePair<Pair, bool>> entered = new List<KeyValuePair<Pair, bool>>();
			for (int i = 0; i < boxes.Count; i++)
			{
				for (int j = i + 1; j < boxes.Count; j++)
				{
					Box a = boxes[i], b = boxes[j];
					if (a.body != null && ReferenceEquals(a.body, b.body))
						continue;
					bool trigger = a.collider.isTrigger || b.collider.isTrigger;
					if (trigger ? (a.body == null && b.body == null) : !(IsDynamic(a.body) || IsDynamic(b.body)))
						continue;
					if (!Touching(a, b, trigger))
						continue;
					Pair p = new Pair(a.collider, b.collider);
					now[p] = trigger;
					if (!_contacts.ContainsKey(p))
						entered.Add(new KeyValuePair<Pair, bool>(p, trigger));
				}
			}

			List<KeyValuePair<Pair, bool>> exited = new List<KeyValuePair<Pair, bool>>();
			foreach (KeyValuePair<Pair, bool> old in _contacts)
				if (!now.ContainsKey(old.Key))
					exited.Add(old);
			_contacts = now;

			foreach (KeyValuePair<Pair, bool> e in exited)
				Notify(e.Key, e.Value, false);
			foreach (KeyValuePair<Pair, bool> e in entered)
				Notify(e.Key, e.Value, true);
		}

		static bool IsDynamic(Rigidbody2D body) { return body != null && body.Dynamic; }

		static List<Box> LiveBoxes()
		{
			List<Box> boxes = new List<Box>();
			foreach (Collider2D c in _colliders)
			{
				if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
					continue;
				Box box = new Box();
				box.collider = c;
				box.body = c.attachedRigidbody;
				c.WorldBox(out box.min, out box.max);
				boxes.Add(box);
			}
			// lowest first, so stacks settle from the bottom up
			boxes.Sort((p, q) => p.min.y.CompareTo(q.min.y));
			return boxes;
		}

		static bool Touching(Box a, Box b, bool trigger)
		{
			float ox = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
			float oy = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
			if (trigger)
				return ox > 0f && oy > 0f;
			return (ox > Skin && oy > -Skin) || (oy > Skin && ox > -Skin);
		}

		// Pushes overlapping solid boxes apart along the shallower axis, moving the body that can move
		// (the upper one for vertical contacts; the lighter one sideways) and stopping it against the other.
		static bool Separate(List<Box> boxes, int i, int j)
		{
			Box a = boxes[i], b = boxes[j];
			if (a.collider.isTrigger || b.collider.isTrigger)
				return false;
			if (a.body != null && ReferenceEquals(a.body, b.body))
				return false;
			float ox = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
			float oy = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
			if (ox <= 0f || oy <= 0f)
				return false;

			if (oy <= ox)
			{
				bool aUpper = a.min.y + a.max.y >= b.min.y + b.max.y;
				Box upper = aUpper ? a : b, lower = aUpper ? b : a;
				// a box free to turn whose centre is past the supporter's edge tips over: it slides off that edge and falls
				float centre = (upper.min.x + upper.max.x) * 0.5f;
				if (CanMoveX(upper.body) && !upper.body.freezeRotation && (centre < lower.min.x || centre > lower.max.x))
				{
					Shift(boxes, upper.body, new Vector2(centre < lower.min.x ? -ox : ox, 0f));
					return true;
				}
				// Only one body is moved, the upper one when it can; Unity's solver instead moves
				// both dynamic bodies of a contact by their masses.
				if (CanMoveY(upper.body))
				{
					Shift(boxes, upper.body, new Vector2(0f, oy));
					// Only the speed into the contact is zeroed and the sideways speed is kept,
					// because no friction is applied here, unlike Unity's default friction of 0.4.
					if (upper.body.velocity.y < 0f)
						upper.body.velocity = new Vector2(upper.body.velocity.x, 0f);
					return true;
				}
				if (CanMoveY(lower.body))
				{
					Shift(boxes, lower.body, new Vector2(0f, -oy));
					if (lower.body.velocity.y > 0f)
						lower.body.velocity = new Vector2(lower.body.velocity.x, 0f);
					return true;
				}
				return false;
			}

			bool aLeft = a.min.x + a.max.x <= b.min.x + b.max.x;
			Box leftBox = aLeft ? a : b, rightBox = aLeft ? b : a;
			bool moveLeft = CanMoveX(leftBox.body);
			bool moveRight = CanMoveX(rightBox.body);
			// When both bodies can move, only the lighter one is pushed, and on equal mass the
			// left one moves; Unity instead shares the push between both bodies by mass.
			if (moveLeft && moveRight)
			{
				if (leftBox.body.mass < rightBox.body.mass) moveRight = false;
				else moveLeft = false;
			}
			if (moveLeft)
			{
				Shift(boxes, leftBox.body, new Vector2(-ox, 0f));
				if (leftBox.body.velocity.x > 0f)
					leftBox.body.velocity = new Vector2(0f, leftBox.body.velocity.y);
				return true;
			}
			if (moveRight)
			{
				Shift(boxes, rightBox.body, new Vector2(ox, 0f));
				if (rightBox.body.velocity.x < 0f)
					rightBox.body.velocity = new Vector2(0f, rightBox.body.velocity.y);
				return true;
			}
			return false;
		}

		static bool CanMoveX(Rigidbody2D body) { return body != null && body.Dynamic && !body.FrozenX; }
		static bool CanMoveY(Rigidbody2D body) { return body != null && body.Dynamic && !body.FrozenY; }

		// moves the body's transform and every box that rides on it
		static void Shift(List<Box> boxes, Rigidbody2D body, Vector2 delta)
		{
			body.transform.position += (Vector3)delta;
			for (int k = 0; k < boxes.Count; k++)
			{
				Box box = boxes[k];
				if (ReferenceEquals(box.body, body))
				{
					box.min += delta;
					box.max += delta;
					boxes[k] = box;
				}
			}
		}

		static void Notify(Pair p, bool trigger, bool enter)
		{
			Send(p.a, p.b, trigger, enter);
			Send(p.b, p.a, trigger, enter);
		}

		// to the collider's GameObject and, when the body sits elsewhere, to the body's GameObject too
		static void Send(Collider2D self, Collider2D other, bool trigger, bool enter)
		{
			if (self == null || other == null)
				return;
			// Only enter and exit messages are sent here; Unity also sends OnCollisionStay2D and
			// OnTriggerStay2D on every step that a contact lasts.
			string message = trigger ? (enter ? "OnTriggerEnter2D" : "OnTriggerExit2D") : (enter ? "OnCollisionEnter2D" : "OnCollisionExit2D");
			object arg = trigger ? (object)other : new Collision2D(other);
			GameObject go = self.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody2D body = self.attachedRigidbody;
			if (body != null && !ReferenceEquals(body.gameObject, go))
				body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
