// Stand-in for UnityEngine's colliders: Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider (ray tests and volumes).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		// Hits whose entry lies this little behind the origin still count (a body resting on a surface).
		internal const float Skin = 1e-4f;

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		// The ray's first entry into this shape; no hit when the origin is inside (as Unity's raycasts).
		internal virtual bool Intersect(Ray ray, out RaycastHit hit) { hit = new RaycastHit(); return false; }
		internal virtual bool Contains(Vector3 p) { return false; }

		internal static bool IsUnder(Transform t, Transform root)
		{
			for (; t != null; t = t.parent) if (t == root) return true;
			return false;
		}

		internal static RaycastHit Hit(Ray ray, float t, Vector3 normal)
		{
			var hit = new RaycastHit();
			hit.distance = t;
			hit.point = ray.GetPoint(t);
			hit.normal = normal.normalized;
			return hit;
		}

		internal static bool RaySphere(Ray ray, Vector3 c, float r, out float t, out Vector3 normal)
		{
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), disc = b * b - (Vector3.Dot(oc, oc) - r * r);
			t = 0f;
			normal = Vector3.zero;
			if (disc < 0f) return false;
			t = -b - (float)Math.Sqrt(disc);
			if (t < -Skin) return false;
			t = Math.Max(t, 0f);
			normal = ray.GetPoint(t) - c;
			return true;
		}

		internal static Bounds WorldBounds(Matrix4x4 m, Vector3 min, Vector3 max)
		{
			var b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
			return b;
		}

		// Slab test in the box's space; `t` is in the ray's units because the local direction is not normalized.
		internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 normal)
		{
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			t = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (Math.Min(t1, t2) > enter)
				{
					enter = Math.Min(t1, t2);
					normal = Vector3.zero;
					normal[i] = d[i] > 0f ? -1f : 1f;
				}
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			if (enter > exit || enter < -Skin) return false;
			t = Math.Max(enter, 0f);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		/// <summary>
		/// Size and center start at one and zero here even on an object with a mesh, whereas Unity
		/// sizes a newly added box to the mesh's bounds.
		/// </summary>
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool Intersect(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			float t;
			Vector3 n;
			if (!RayBox(toLocal.MultiplyPoint3x4(ray.origin), toLocal.MultiplyVector(ray.direction), center - size * 0.5f, center + size * 0.5f, out t, out n)) return false;
			hit = Hit(ray, t, toLocal.transpose.MultiplyVector(n));
			return true;
		}

		internal override bool Contains(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p) - center, e = size * 0.5f;
			return Math.Abs(l.x) <= Math.Abs(e.x) && Math.Abs(l.y) <= Math.Abs(e.y) && Math.Abs(l.z) <= Math.Abs(e.z);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		}

		internal override bool Intersect(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float t;
			Vector3 n;
			if (!RaySphere(ray, transform.TransformPoint(center), WorldRadius, out t, out n)) return false;
			hit = Hit(ray, t, n);
			return true;
		}

		internal override bool Contains(Vector3 p) { return (p - transform.TransformPoint(center)).magnitude <= WorldRadius; }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		// The world segment between the two cap centres and the world radius.
		void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale, axis = Vector3.zero;
			axis[direction] = 1f;
			float side = 0f;
			for (int i = 0; i < 3; i++) if (i != direction) side = Math.Max(side, Math.Abs(s[i]));
			r = radius * side;
			float half = Math.Max(0f, height * Math.Abs(s[direction]) * 0.5f - r);
			Vector3 c = transform.TransformPoint(center), dir = transform.TransformDirection(axis);
			a = c - dir * half;
			b = c + dir * half;
		}

		internal override bool Intersect(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 a, b, n, best = Vector3.zero;
			float r, t, tBest = float.PositiveInfinity;
			Shape(out a, out b, out r);
			if (Distance(ray.origin, a, b) < r - Skin) return false;
			// The side of the cylinder between the caps, then the two cap spheres; the nearest entry wins.
			Vector3 ba = b - a, oc = ray.origin - a, d = ray.direction;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoc = Vector3.Dot(ba, oc);
			float k2 = baba - bard * bard;
			if (k2 > 1e-9f)
			{
				float k1 = baba * Vector3.Dot(oc, d) - baoc * bard;
				float k0 = baba * Vector3.Dot(oc, oc) - baoc * baoc - r * r * baba;
				float h = k1 * k1 - k2 * k0;
				if (h >= 0f)
				{
					t = (-k1 - (float)Math.Sqrt(h)) / k2;
					float y = baoc + t * bard;
					if (y > 0f && y < baba && t >= -Skin) { tBest = Math.Max(t, 0f); best = oc + d * tBest - ba * (y / baba); }
				}
			}
			if (RaySphere(ray, a, r, out t, out n) && t < tBest) { tBest = t; best = n; }
			if (RaySphere(ray, b, r, out t, out n) && t < tBest) { tBest = t; best = n; }
			if (float.IsPositiveInfinity(tBest)) return false;
			hit = Hit(ray, tBest, best);
			return true;
		}

		internal override bool Contains(Vector3 p)
		{
			Vector3 a, b;
			float r;
			Shape(out a, out b, out r);
			return Distance(p, a, b) <= r;
		}

		static float Distance(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float len = Vector3.Dot(ab, ab);
			float k = len > 0f ? Math.Max(0f, Math.Min(1f, Vector3.Dot(p - a, ab) / len)) : 0f;
			return (p - (a + ab * k)).magnitude;
		}
	}

	public class MeshCollider : Collider
	{
		Mesh m_Mesh;
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Vector3 m_Min, m_Max;

		// As in Unity, the collider takes the mesh's shape when assigned; later edits need a new assignment.
		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				m_Vertices = value == null ? new Vector3[0] : value.vertices;
				m_Triangles = value == null ? new int[0] : value.triangles;
				m_Min = m_Max = m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero;
				foreach (Vector3 v in m_Vertices) { m_Min = Vector3.Min(m_Min, v); m_Max = Vector3.Max(m_Max, v); }
			}
		}

		/// <summary>
		/// Only MeshCollider has bounds in this stub; Unity defines bounds on the Collider base
		/// class for every shape.
		/// </summary>
		public Bounds bounds { get { return WorldBounds(transform.localToWorldMatrix, m_Min, m_Max); } }

		// Front faces only (clockwise seen from the ray, Unity's winding); the test runs in the mesh's space.
		internal override bool Intersect(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			if (m_Triangles.Length < 3) return false;
			Matrix4x4 toWorld = transform.localToWorldMatrix, toLocal = toWorld.inverse;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
			float t;
			Vector3 n;
			Vector3 lo = m_Min - Vector3.one * Skin, hi = m_Max + Vector3.one * Skin;
			bool inside = o.x >= lo.x && o.y >= lo.y && o.z >= lo.z && o.x <= hi.x && o.y <= hi.y && o.z <= hi.z;
			if (!inside && !RayBox(o, d, lo, hi, out t, out n)) return false;
			float side = Vector3.Dot(Vector3.Cross(toWorld.MultiplyVector(Vector3.right), toWorld.MultiplyVector(Vector3.up)), toWorld.MultiplyVector(Vector3.forward)) < 0f ? -1f : 1f;
			float best = float.PositiveInfinity;
			int bestIndex = -1;
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				Vector3 v0 = m_Vertices[m_Triangles[i]], e1 = m_Vertices[m_Triangles[i + 1]] - v0, e2 = m_Vertices[m_Triangles[i + 2]] - v0;
				Vector3 p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				if (det * side <= 1e-12f) continue;
				Vector3 s = o - v0;
				float u = Vector3.Dot(s, p) / det;
				if (u < 0f || u > 1f) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float v = Vector3.Dot(d, q) / det;
				if (v < 0f || u + v > 1f) continue;
				t = Vector3.Dot(e2, q) / det;
				if (t >= -Skin && t < best) { best = t; bestIndex = i; }
			}
			if (bestIndex < 0) return false;
			Vector3 w0 = toWorld.MultiplyPoint3x4(m_Vertices[m_Triangles[bestIndex]]);
			Vector3 w1 = toWorld.MultiplyPoint3x4(m_Vertices[m_Triangles[bestIndex + 1]]);
			Vector3 w2 = toWorld.MultiplyPoint3x4(m_Vertices[m_Triangles[bestIndex + 2]]);
			hit = Hit(ray, Math.Max(best, 0f), Vector3.Cross(w1 - w0, w2 - w0));
			return true;
		}

		/// <summary>
		/// Trigger point tests use the mesh's world bounding box here, whereas Unity tests against
		/// the convex mesh shape itself.
		/// </summary>
		internal override bool Contains(Vector3 p) { return bounds.Contains(p); }
	}
}
