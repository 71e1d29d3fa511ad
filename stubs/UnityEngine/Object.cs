// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform): part of the plain UnityEngine stand-in that lets the game's scripts run outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class Object {
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) {
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		/// <summary>
		/// Equals is plain reference identity here. A destroyed object therefore does not equal
		/// null through Equals, although == treats it as null. In Unity, Equals gives the same
		/// answer as ==.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object o) {
			Engine.ScheduleDestroy(o);
		}

		public static Object Instantiate(Object original) {
			return Engine.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Engine.Clone(original, position, rotation);
		}

		public static Object FindObjectOfType(Type type) {
			foreach (GameObject go in Engine.Live()) {
				if (go.activeInHierarchy) {
					Component c = go.GetComponent(type);
					if (c != null) {
						return c;
					}
				}
			}
			return null;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool active = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") {}

		public GameObject(string name) {
			this.name = name;
			Attach(new Transform());
			Engine.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		internal Component Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public void SetActive(bool value) {
			if (value == active) {
				return;
			}
			List<GameObject> tree = Engine.Tree(this).Where(g => g.activeInHierarchy != value).ToList();
			active = value;
			if (!isAsset) {
				Engine.ActivationChanged(tree, value);
			}
		}

		/// <summary>
		/// Any string is compared as it stands, and an undefined tag just gives false. Unity
		/// reports an error for a tag not defined in the project.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(r.m_Type0) == null) {
					AddComponent(r.m_Type0);
				}
			}
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) {
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string typeName) {
			return components.FirstOrDefault(c => c.GetType().Name == typeName && !c.destroyed);
		}

		public T GetComponentInChildren<T>() where T : class { return GetComponentInChildren(typeof(T)) as T; }

		public Component GetComponentInChildren(Type type) {
			foreach (GameObject g in Engine.Tree(this)) {
				if (g.activeInHierarchy) {
					Component c = g.GetComponent(type);
					if (c != null) {
						return c;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// This stub finds only a whole-name match among live, active objects. Unity also reads a
		/// name containing '/' as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public void SendMessage(string method) { Send(new[] { this }, method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { Send(new[] { this }, method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { Send(new[] { this }, method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options) { Send(new[] { this }, method, value, options); }
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Send(Engine.Tree(this), method, value, options); }
		public void BroadcastMessage(string method, SendMessageOptions options) { Send(Engine.Tree(this), method, null, options); }

		public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			List<GameObject> chain = new List<GameObject>();
			for (Transform t = transform; t != null; t = t.parent) {
				chain.Add(t.gameObject);
			}
			Send(chain, method, value, options);
		}

		internal static void Send(IEnumerable<GameObject> targets, string method, object value, SendMessageOptions options) {
			bool received = false;
			GameObject first = null;
			foreach (GameObject g in targets.ToList()) {
				first = first ?? g;
				if (!g.activeInHierarchy) {
					continue;
				}
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
					if (Engine.Call(b, method, value, true)) {
						received = true;
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + method + " has no receiver! (" + (first == null ? "?" : first.name) + ")");
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public AudioSource audio { get { return gameObject.audio; } }

		public bool CompareTag(string t) { return gameObject.tag == t; }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string typeName) { return gameObject.GetComponent(typeName); }
		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
		public void SendMessage(string method) { gameObject.SendMessage(method); }
		public void SendMessage(string method, object value) { gameObject.SendMessage(method, value); }
		public void SendMessage(string method, object value, SendMessageOptions options) { gameObject.SendMessage(method, value, options); }
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(method, value, options); }
		public void BroadcastMessage(string method, SendMessageOptions options) { gameObject.BroadcastMessage(method, options); }
		public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessageUpwards(method, value, options); }
	}

	public class Behaviour : Component {
		bool isEnabled = true;
		public bool enabled {
			get { return isEnabled; }
			set {
				if (value != isEnabled) {
					isEnabled = value;
					Engine.EnabledChanged(this, value);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
	}

	public class Transform : Component, IEnumerable {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				if (parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add(this);
				}
				position = p;
				rotation = r;
				localScale = Divide(s, value == null ? Vector3.one : value.lossyScale);
			}
		}

		internal void SetParentRaw(Transform p) {
			parentTransform = p;
			p.children.Add(this);
		}

		internal void Detach() {
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
				parentTransform = null;
			}
		}

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(Mathf.Abs(b.x) < 1e-6f ? 0 : a.x / b.x, Mathf.Abs(b.y) < 1e-6f ? 0 : a.y / b.y, Mathf.Abs(b.z) < 1e-6f ? 0 : a.z / b.z);
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTransform == null ? q : parentTransform.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 q = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRotation) * (q - localPosition), localScale);
		}

		public void Rotate(Vector3 axis, float angle) {
			localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		// The old form: turns the object about its own position, the angle in radians.
		public void RotateAround(Vector3 axis, float angle) {
			rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
		}

		/// <summary>
		/// This stub searches only direct children with exactly this name. Unity's Transform.Find
		/// also follows a path written with '/'.
		/// </summary>
		public Transform Find(string n) {
			return children.FirstOrDefault(c => c.name == n);
		}

		public IEnumerator GetEnumerator() {
			return children.ToList().GetEnumerator();
		}
	}
}
