// Stand-in for UnityEngine.Physics with Ray, RaycastHit, Collider and BoxCollider: rays are cast against the box colliders
// of the active objects (each box placed by its transform's position, rotation and scale).
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
		public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// where the ray enters the collider, in world space
		internal virtual bool Cast(Ray ray, out Vector3 point) { point = Vector3.zero; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool Cast(Ray ray, out Vector3 point)
		{
			// into the box's own space, where the box is axis-aligned
			Transform t = transform;
			Quaternion inv = Quaternion.Inverse(t.rotation);
			Vector3 scale = t.lossyScale;
			Vector3 o = inv * (ray.origin - t.position);
			Vector3 d = inv * ray.direction;
			o = new Vector3(o.x / scale.x, o.y / scale.y, o.z / scale.z);
			d = new Vector3(d.x / scale.x, d.y / scale.y, d.z / scale.z);
			float length = d.magnitude;
			float distance;
			if (!new Bounds(center, size).IntersectRay(new Ray(o, d), out distance))
			{
				point = Vector3.zero;
				return false;
			}
			Vector3 local = o + d / length * distance;
			point = t.position + t.rotation * Vector3.Scale(local, scale);
			return true;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		// the nearest enabled collider of an active object on the layers of the mask, no farther than maxDistance
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Ray ray = new Ray(origin, direction);
			bool hit = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 point;
				if (!c.Cast(ray, out point)) continue;
				float distance = Vector3.Distance(ray.origin, point);
				if (distance > maxDistance || (hit && distance >= hitInfo.distance)) continue;
				hitInfo = new RaycastHit { point = point, distance = distance, collider = c };
				hit = true;
			}
			return hit;
		}
	}
}
