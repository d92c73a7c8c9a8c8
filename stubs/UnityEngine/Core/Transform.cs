// Stand-in for UnityEngine.Transform (hierarchy, sibling order, position/rotation/scale): plain, deterministic, enough for the project's code to run.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds local position, rotation and scale with a parent link and an ordered child list; world
	/// position, rotation and scale are composed recursively up the parents, SetParent can keep the
	/// world pose by re-deriving the local values, and each parent change is passed to Lifecycle so
	/// that activity messages follow.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 _localPosition = new Vector3(0f, 0f, 0f);
		Quaternion _localRotation = new Quaternion(0f, 0f, 0f, 1f);
		Vector3 _localScale = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			if (parent == parentTransform) return;
			for (Transform t = parent; t != null; t = t.parentTransform)
				if (t == this) return; // Unity refuses to parent an object under itself
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = parent;
			if (parent != null) parent.children.Add(this);
			if (worldPositionStays)
			{
				rotation = worldRotation;
				position = worldPosition;
				Vector3 ps = parent == null ? new Vector3(1f, 1f, 1f) : parent.lossyScale;
				_localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			Lifecycle.HierarchyActivityChanged(gameObject, wasActive);
		}

		public int childCount
		{
			get { return children.Count; }
		}

		// "a/b" walks down by names; inactive children are found too.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
				{
					if (c.gameObject.name == part)
					{
						next = c;
						break;
					}
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public void SetAsLastSibling()
		{
			if (parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Add(this);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return ToEuler(_localRotation); }
			set { _localRotation = FromEuler(value); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? _localPosition : parentTransform.TransformPoint(_localPosition); }
			set { _localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? _localRotation : Mul(parentTransform.rotation, _localRotation); }
			set { _localRotation = parentTransform == null ? value : Mul(Inverse(parentTransform.rotation), value); }
		}

		/// <summary>
		/// Internal here, while Unity's lossyScale is a public read-only property.
		/// </summary>
		internal Vector3 lossyScale
		{
			get
			{
				if (parentTransform == null) return _localScale;
				Vector3 p = parentTransform.lossyScale;
				return new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
			}
		}

		// Local point of this transform -> world point.
		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 scaled = new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
			Vector3 r = Rotate(_localRotation, scaled);
			Vector3 inParent = new Vector3(r.x + _localPosition.x, r.y + _localPosition.y, r.z + _localPosition.z);
			return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
		}

		// World point -> local point of this transform.
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			Vector3 d = new Vector3(inParent.x - _localPosition.x, inParent.y - _localPosition.y, inParent.z - _localPosition.z);
			Vector3 r = Rotate(Inverse(_localRotation), d);
			return new Vector3(Div(r.x, _localScale.x), Div(r.y, _localScale.y), Div(r.z, _localScale.z));
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n == 0f) return new Quaternion(0f, 0f, 0f, 1f);
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			// v' = v + 2w(u x v) + 2 u x (u x v), u = (x, y, z)
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}

		// Unity's Euler order: z, then x, then y (degrees).
		static Quaternion FromEuler(Vector3 e)
		{
			double h = Math.PI / 360.0;
			Quaternion qx = new Quaternion((float)Math.Sin(e.x * h), 0f, 0f, (float)Math.Cos(e.x * h));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(e.y * h), 0f, (float)Math.Cos(e.y * h));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(e.z * h), (float)Math.Cos(e.z * h));
			return Mul(Mul(qy, qx), qz);
		}

		static Vector3 ToEuler(Quaternion q)
		{
			double m12 = 2.0 * (q.y * q.z - q.w * q.x);
			double sx = Math.Max(-1.0, Math.Min(1.0, -m12));
			double x = Math.Asin(sx), y, z;
			if (Math.Abs(sx) < 0.9999999)
			{
				y = Math.Atan2(2.0 * (q.x * q.z + q.w * q.y), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
				z = Math.Atan2(2.0 * (q.x * q.y + q.w * q.z), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
			}
			else
			{
				y = Math.Atan2(-2.0 * (q.x * q.z - q.w * q.y), 1.0 - 2.0 * (q.y * q.y + q.z * q.z));
				z = 0.0;
			}
			return new Vector3(Degrees(x), Degrees(y), Degrees(z));
		}

		static float Degrees(double radians)
		{
			double d = radians * 180.0 / Math.PI;
			d %= 360.0;
			if (d < 0) d += 360.0;
			if (d > 359.9999) d = 0.0;
			return (float)Math.Round(d, 4);
		}
	}
}
