// Stand-in for Unity's physics queries, trigger messages, layers and camera rays: part of the plain
// UnityEngine stand-in. Boxes are oriented boxes through the object's world transform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class LayerMask {
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "FX", "Menu", "Grid", "Player", "Targets" };
		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
	}

	public struct RaycastHit {
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider.transform; } }
	}

	public abstract class Collider : Component {
		public bool enabled = true;
		public Vector3 center;

		internal bool Usable { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal abstract Vector3 Closest(Vector3 p);
		internal abstract bool Ray(Ray ray, out float distance);
		internal abstract Vector3 Extents { get; }

		public Vector3 ClosestPointOnBounds(Vector3 p) {
			Vector3 c = WorldCenter, e = Extents;
			return new Vector3(Mathf.Clamp(p.x, c.x - e.x, c.x + e.x), Mathf.Clamp(p.y, c.y - e.y, c.y + e.y), Mathf.Clamp(p.z, c.z - e.z, c.z + e.z));
		}
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;

		internal float WorldRadius {
			get {
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
		internal override Vector3 Extents { get { return Vector3.one * WorldRadius; } }

		internal override Vector3 Closest(Vector3 p) {
			Vector3 d = p - WorldCenter;
			return d.magnitude <= WorldRadius ? p : WorldCenter + d.normalized * WorldRadius;
		}

		internal override bool Ray(Ray ray, out float distance) {
			Vector3 oc = ray.origin - WorldCenter;
			float b = Vector3.Dot(oc, ray.direction);
			float c = oc.sqrMagnitude - WorldRadius * WorldRadius;
			float disc = b * b - c;
			distance = -b - Mathf.Sqrt(Mathf.Max(disc, 0));
			return disc >= 0 && distance >= 0;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;

		internal Vector3 Half {
			get {
				Vector3 s = transform.lossyScale;
				return new Vector3(Mathf.Abs(s.x * size.x), Mathf.Abs(s.y * size.y), Mathf.Abs(s.z * size.z)) * 0.5f;
			}
		}
		internal Vector3[] Axes {
			get {
				Quaternion r = transform.rotation;
				return new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
			}
		}
		internal override Vector3 Extents {
			get {
				Vector3 h = Half, e = Vector3.zero;
				Vector3[] a = Axes;
				for (int i = 0; i < 3; i++) {
					Vector3 v = a[i] * Get(h, i);
					e += new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
				}
				return e;
			}
		}

		internal static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		internal override Vector3 Closest(Vector3 p) {
			Vector3 c = WorldCenter, h = Half, d = p - c, result = c;
			Vector3[] a = Axes;
			for (int i = 0; i < 3; i++) {
				result += a[i] * Mathf.Clamp(Vector3.Dot(d, a[i]), -Get(h, i), Get(h, i));
			}
			return result;
		}

		internal override bool Ray(Ray ray, out float distance) {
			Vector3 h = Half, d = ray.origin - WorldCenter;
			Vector3[] a = Axes;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			distance = 0;
			for (int i = 0; i < 3; i++) {
				float o = Vector3.Dot(d, a[i]), dir = Vector3.Dot(ray.direction, a[i]), e = Get(h, i);
				if (Mathf.Abs(dir) < 1e-8f) {
					if (Mathf.Abs(o) > e) {
						return false;
					}
					continue;
				}
				float t1 = (-e - o) / dir, t2 = (e - o) / dir;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			distance = near;
			return near <= far && near >= 0;
		}
	}

	public static class Physics {
		internal static HashSet<Tuple<Collider, Collider>> overlaps = new HashSet<Tuple<Collider, Collider>>();

		static IEnumerable<Collider> Colliders(int mask) {
			return Engine.Live().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Usable && (mask & (1 << c.gameObject.layer)) != 0);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) {
			hit = new RaycastHit();
			float best = distance;
			bool found = false;
			foreach (Collider c in Colliders(layerMask)) {
				float d;
				if (c.Ray(ray, out d) && d <= best) {
					best = d;
					found = true;
					hit = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			return Colliders(layerMask).Where(c => (c.Closest(position) - position).magnitude <= radius).ToArray();
		}

		static bool Overlap(Collider a, Collider b) {
			if (a is SphereCollider) {
				return (b.Closest(a.WorldCenter) - a.WorldCenter).magnitude <= ((SphereCollider)a).WorldRadius;
			}
			if (b is SphereCollider) {
				return Overlap(b, a);
			}
			BoxCollider p = (BoxCollider)a, q = (BoxCollider)b;
			Vector3[] pa = p.Axes, qa = q.Axes;
			List<Vector3> axes = pa.Concat(qa).ToList();
			foreach (Vector3 u in pa) {
				foreach (Vector3 v in qa) {
					axes.Add(Vector3.Cross(u, v));
				}
			}
			Vector3 d = q.WorldCenter - p.WorldCenter, ph = p.Half, qh = q.Half;
			foreach (Vector3 axis in axes.Where(x => x.sqrMagnitude > 1e-8f)) {
				float r = 0;
				for (int i = 0; i < 3; i++) {
					r += Mathf.Abs(Vector3.Dot(pa[i], axis)) * BoxCollider.Get(ph, i) + Mathf.Abs(Vector3.Dot(qa[i], axis)) * BoxCollider.Get(qh, i);
				}
				if (Mathf.Abs(Vector3.Dot(d, axis)) > r) {
					return false;
				}
			}
			return true;
		}

		// Sends OnTriggerEnter to both objects when two colliders begin to overlap.
		internal static void DetectTriggers() {
			// Every usable collider takes part, with no trigger flag and no rigidbody needed,
			// unlike Unity, where a pair needs a trigger and a rigidbody. Only OnTriggerEnter is
			// sent; there is no Stay or Exit.
			List<Collider> all = Colliders(~0).ToList();
			Vector3[] centers = all.Select(c => c.WorldCenter).ToArray();
			float[] bounds = all.Select(c => c.Extents.magnitude).ToArray();
			bool[] receives = all.Select(c => c.gameObject.components.OfType<MonoBehaviour>().Any(b => Engine.FindMethod(b.GetType(), "OnTriggerEnter", typeof(Collider)) != null)).ToArray();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					if (!receives[i] && !receives[j] || (centers[i] - centers[j]).magnitude > bounds[i] + bounds[j]) {
						continue;
					}
					if (a.gameObject == b.gameObject || !a.Usable || !b.Usable || !Overlap(a, b)) {
						continue;
					}
					Tuple<Collider, Collider> pair = Tuple.Create(a, b);
					now.Add(pair);
					if (!overlaps.Contains(pair)) {
						Notify(a, b);
						Notify(b, a);
					}
				}
			}
			overlaps = now;
		}

		static void Notify(Collider self, Collider other) {
			if (self.gameObject.activeInHierarchy) {
				foreach (MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour>().ToList()) {
					Engine.Call(b, "OnTriggerEnter", other, true);
				}
			}
		}
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main {
			get {
				// This stub does not check whether the camera is enabled; Unity's Camera.main
				// takes only an enabled camera tagged MainCamera.
				GameObject go = Engine.Live().FirstOrDefault(g => g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() != null);
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Ray ScreenPointToRay(Vector3 p) {
			float x = (2 * p.x / Screen.width - 1) * TanHalf * aspect;
			float y = (2 * p.y / Screen.height - 1) * TanHalf;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((l.x / (l.z * TanHalf * aspect) + 1) * Screen.width / 2, (l.y / (l.z * TanHalf) + 1) * Screen.height / 2, l.z);
		}
	}
}
