// Stand-in for Unity's physics queries and cameras: rays and line casts against box, sphere and capsule
// colliders on layer masks, trigger overlaps (OnTriggerStay/Exit), LayerMask, and the perspective Camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		public int value;
		static readonly string[] names = new string[32];
		static LayerMask()
		{
			// Layer names here are a fixed table. Unity reads them from the project's Tags and
			// Layers settings.
			names[0] = "Default"; names[8] = "FloorCol"; names[9] = "WallCol"; names[10] = "HUD"; names[11] = "EnemyCol";
			names[14] = "ObstacleCol"; names[16] = "TriggerCol"; names[19] = "noEnemySpawn"; names[21] = "Minimap";
		}
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		// Distance along the local-space ray to the surface, or -1.
		internal abstract float LocalHit(Vector3 origin, Vector3 dir);
		internal abstract bool LocalContains(Vector3 p);

		// Half the extent of the shape in its own space, for a quick miss test.
		internal abstract Vector3 LocalHalfExtent { get; }

		internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c = transform.TransformPoint(center);
			Vector3 closest = ray.origin + ray.direction * Mathf.Clamp(Vector3.Dot(c - ray.origin, ray.direction), 0f, maxDistance);
			if ((closest - c).magnitude > Vector3.Scale(LocalHalfExtent, transform.lossyScale).magnitude) return false;
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			// A ray that starts inside a box, sphere or capsule hits it at distance 0 in this
			// stub. Unity's raycasts don't detect colliders that contain the ray's origin.
			float t = LocalHit(o - center, d);
			if (t < 0f) return false;
			Vector3 point = ray.origin + ray.direction * t;
			float distance = Vector3.Distance(ray.origin, point);
			if (distance > maxDistance) return false;
			hit = new RaycastHit { point = point, distance = distance, collider = this };
			return true;
		}
		internal bool Contains(Vector3 worldPoint) { return LocalContains(transform.InverseTransformPoint(worldPoint) - center); }
		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.isAsset; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalHalfExtent { get { return size / 2; } }
		internal override bool LocalContains(Vector3 p) { return Math.Abs(p.x) <= size.x / 2 && Math.Abs(p.y) <= size.y / 2 && Math.Abs(p.z) <= size.z / 2; }
		internal override float LocalHit(Vector3 o, Vector3 d)
		{
			float tMin = 0f, tMax = float.MaxValue;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { size.x / 2, size.y / 2, size.z / 2 };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dd[i]) < 1e-8f) { if (Math.Abs(oo[i]) > hh[i]) return -1f; continue; }
				float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax) return -1f;
			}
			return tMin;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override Vector3 LocalHalfExtent { get { return Vector3.one * radius; } }
		internal override bool LocalContains(Vector3 p) { return p.magnitude <= radius; }
		internal override float LocalHit(Vector3 o, Vector3 d)
		{
			float a = Vector3.Dot(d, d), b = 2 * Vector3.Dot(o, d), c = Vector3.Dot(o, o) - radius * radius;
			if (c <= 0f) return 0f;
			float disc = b * b - 4 * a * c;
			if (disc < 0f) return -1f;
			float t = (-b - (float)Math.Sqrt(disc)) / (2 * a);
			return t >= 0f ? t : -1f;
		}
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override Vector3 LocalHalfExtent { get { return Vector3.one * Math.Max(radius, height / 2); } }
		float Distance(Vector3 p)
		{
			float half = Math.Max(0f, height / 2 - radius);
			Vector3 axis = direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward;
			float s = Mathf.Clamp(Vector3.Dot(p, axis), -half, half);
			return (p - axis * s).magnitude - radius;
		}
		internal override bool LocalContains(Vector3 p) { return Distance(p) <= 0f; }
		internal override float LocalHit(Vector3 o, Vector3 d)
		{
			float len = d.magnitude, t = 0f;
			for (int i = 0; i < 128 && t < 1e4f; i++)
			{
				float dist = Distance(o + d * t);
				if (dist < 1e-4f) return t;
				t += dist / len;
			}
			return -1f;
		}
	}

	public static class Physics
	{
		// The colliders of the scene, kept as they are added and destroyed.
		internal static readonly List<Collider> all = new List<Collider>();
		static IEnumerable<Collider> Colliders(int mask)
		{
			return all.Where(c => (mask & (1 << c.gameObject.layer)) != 0 && c.Live).ToList();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			Ray ray = new Ray(origin, direction);
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in all)
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, maxDistance, out RaycastHit hit) && c.Live) hits.Add(hit);
			// Hits come back sorted by distance here. Unity's RaycastAll gives no order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end), layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return Linecast(start, end, out RaycastHit hit, layerMask); }

		// Trigger colliders: a behaviour beside a trigger hears OnTriggerStay for each collider whose box reaches
		// into its shape, and OnTriggerExit once it no longer does.
		static Vector3 Nearest(Collider c, Vector3 to)
		{
			Vector3 p = c.transform.InverseTransformPoint(to) - c.center, h = c.LocalHalfExtent;
			return c.transform.TransformPoint(c.center + new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z)));
		}
		static readonly Dictionary<Collider, HashSet<Collider>> inside = new Dictionary<Collider, HashSet<Collider>>();
		internal static void StepTriggers()
		{
			List<Collider> live = Colliders(~0).ToList();
			foreach (Collider trigger in live.Where(c => c.isTrigger && c.GetComponent<MonoBehaviour>() != null))
			{
				if (!inside.TryGetValue(trigger, out HashSet<Collider> was)) inside[trigger] = was = new HashSet<Collider>();
				Vector3 at = trigger.transform.TransformPoint(trigger.center);
				HashSet<Collider> now = new HashSet<Collider>(live.Where(c => c != trigger && trigger.Contains(Nearest(c, at))));
				// This stub never sends OnTriggerEnter and tells only the trigger's own
				// behaviours. Unity also sends OnTriggerEnter and sends to the other collider's
				// object too.
				foreach (MonoBehaviour b in trigger.gameObject.components.OfType<MonoBehaviour>())
				{
					foreach (Collider c in now) Engine.Call(b, "OnTriggerStay", c);
					foreach (Collider c in was.Where(c => !now.Contains(c))) Engine.Call(b, "OnTriggerExit", c);
				}
				inside[trigger] = now;
			}
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public RenderTexture targetTexture;
		float Aspect { get { return (float)Screen.width / Screen.height; } }
		float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = local.z == 0f ? 1e-6f : local.z;
			return new Vector3(0.5f + local.x / (z * TanHalf * Aspect) / 2, 0.5f + local.y / (z * TanHalf) / 2, local.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 local = new Vector3((v.x - 0.5f) * 2 * TanHalf * Aspect * v.z, (v.y - 0.5f) * 2 * TanHalf * v.z, v.z);
			return transform.position + transform.rotation * local;
		}
		public Ray ScreenPointToRay(Vector3 pos)
		{
			Vector3 far = ViewportToWorldPoint(new Vector3(pos.x / Screen.width, pos.y / Screen.height, 1f));
			// The ray starts at the camera's position here. Unity's ray starts on the camera's
			// near clip plane.
			return new Ray(transform.position, far - transform.position);
		}
		// Nothing is drawn: the target texture keeps what it holds.
		public void Render() { }
	}
}
