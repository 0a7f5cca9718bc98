// Stand-in for the Unity engine (UnityEngine.Physics, Collider, BoxCollider, Ray, RaycastHit): queries
// over the enabled box colliders of active objects, each an axis-aligned box of its size times the scale.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal void Bounds(out Vector3 min, out Vector3 max)
		{
			// The center offset is added in world units, neither scaled nor rotated, while Unity
			// treats BoxCollider.center as a point in the object's local space.
			Vector3 c = transform.position + center;
			Vector3 s = transform.localScale;
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
			}
			var h = new Vector3(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f, Math.Abs(size.z * s.z) / 2f);
			min = c - h;
			max = c + h;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		internal float distance;
	}

	public static class Physics
	{
		static IEnumerable<BoxCollider> Active
		{
			get
			{
				return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider>()).Where(c => c.enabled).ToList();
			}
		}

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
		{
			return Active.Where(c =>
			{
				c.Bounds(out Vector3 min, out Vector3 max);
				return Math.Abs(center.x - (min.x + max.x) / 2f) <= halfExtents.x + (max.x - min.x) / 2f
					&& Math.Abs(center.y - (min.y + max.y) / 2f) <= halfExtents.y + (max.y - min.y) / 2f
					&& Math.Abs(center.z - (min.z + max.z) / 2f) <= halfExtents.z + (max.z - min.z) / 2f;
			}).ToArray<Collider>();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Active.Where(c =>
			{
				c.Bounds(out Vector3 min, out Vector3 max);
				var nearest = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
				return Vector3.Distance(nearest, position) <= radius;
			}).ToArray<Collider>();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = Hits(ray, maxDistance).OrderBy(h => h.distance).FirstOrDefault();
			return hitInfo.collider != null;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
		{
			return Hits(new Ray(origin, direction), maxDistance).ToArray();
		}

		// Slab test of the ray against each box.
		static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance)
		{
			foreach (BoxCollider c in Active)
			{
				c.Bounds(out Vector3 min, out Vector3 max);
				// With near starting at zero, a ray whose origin lies inside a box hits that box
				// at distance 0, where Unity's raycast does not detect a collider that contains
				// the origin.
				float near = 0f, far = maxDistance;
				float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
				float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
				for (int i = 0; i < 3 && near <= far; i++)
				{
					if (Math.Abs(d[i]) < 1e-6f)
					{
						if (o[i] < lo[i] || o[i] > hi[i])
						{
							far = -1f;
						}
						continue;
					}
					float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far)
				{
					yield return new RaycastHit { collider = c, distance = near };
				}
			}
		}
	}
}
