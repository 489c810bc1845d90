// Stand-in for UnityEngine.Physics: gravity, raycasts against the stand-in colliders, and the fixed step of rigidbodies.

namespace UnityEngine
{
	public static partial class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, maxDistance, layerMask, true, null, out hitInfo);
		}

		// Nearest hit among enabled colliders of active objects on the mask's layers; skips triggers unless asked
		// and colliders on `owner` or its children.
		internal static bool Cast(Ray ray, float maxDistance, int layerMask, bool triggers, Transform owner, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			if (ray.direction.sqrMagnitude == 0f) return false;
			bool found = false;
			foreach (Collider c in Engine.Live<Collider>())
			{
				if (!c.enabled || (c.isTrigger && !triggers) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (owner != null && Collider.IsUnder(c.transform, owner)) continue;
				RaycastHit hit;
				if (c.Intersect(ray, out hit) && hit.distance <= maxDistance && (!found || hit.distance < hitInfo.distance))
				{
					hit.m_Collider = c;
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		// One fixed step: bodies move (stopping at what they hit), then trigger volumes are checked.
		internal static void Step(float dt)
		{
			foreach (Rigidbody rb in Engine.Live<Rigidbody>())
				if (rb && rb.gameObject.activeInHierarchy) rb.Integrate(dt);
			foreach (Rigidbody rb in Engine.Live<Rigidbody>())
				if (rb && rb.gameObject.activeInHierarchy) rb.CheckTriggers();
		}

		// A physics message goes to the collider's object and to its rigidbody's object when that is another one.
		internal static void Send(Collider self, string message, object arg)
		{
			GameObject go = self.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
