// Stand-in for the Unity engine's player loop: scene loading, the lifecycle messages, coroutines,
// Invoke timers, deferred Destroy, Instantiate, and Time, Input, Application, Screen, Debug and
// PlayerPrefs. Part of the plain UnityEngine stand-in; `Engine` is the host's side of it (not Unity's).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal object waitFor;
		internal float resumeAt;
		internal int steppedFrame;
	}

	public static class Engine {
		public const float FrameTime = 1f / 60f;
		public static Action<string> Output = Console.WriteLine;
		public static bool quit;
		public static int frame;
		public static TouchScreenKeyboard keyboard;
		internal static bool building;
		internal static string pendingLevel;
		static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>>();
		static List<Object> pendingDestroy = new List<Object>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static IEnumerable<GameObject> Live() {
			return objects.Where(g => !g.destroyed && !g.isAsset).ToList();
		}

		public static void MarkAsset(GameObject go) {
			foreach (GameObject g in Tree(go)) {
				g.isAsset = true;
				objects.Remove(g);
			}
		}

		public static void SetMouse(Vector3 position, bool pressed) {
			Input.mousePosition = position;
			Input.mouse = pressed;
		}

		public static void PressKey(KeyCode key) { Input.keys.Add(key); }

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static List<GameObject> Tree(GameObject go) {
			List<GameObject> list = new List<GameObject> { go };
			foreach (Transform c in go.transform.children.ToList()) {
				list.AddRange(Tree(c.gameObject));
			}
			return list;
		}

		public static void LoadLevel(string name) {
			pendingLevel = null;
			foreach (GameObject go in Live().Where(g => g.transform.parent == null)) {
				DestroyNow(go);
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			Physics.overlaps.Clear();
			building = true;
			try {
				scenes[name]();
			} finally {
				building = false;
			}
			Application.loadedLevelName = name;
			Time.levelStart = Time.time;
			Output("scene: " + name);
			foreach (GameObject go in Live()) {
				if (go.activeInHierarchy) {
					Wake(go);
				}
			}
		}

		static void Wake(GameObject go) {
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) {
				if (!b.awoken) {
					b.awoken = true;
					Call(b, "Awake", null, false);
					if (b.enabled && !b.destroyed) {
						Call(b, "OnEnable", null, false);
					}
				}
			}
		}

		public static void Step() {
			frame++;
			// realtimeSinceStartup grows by the fixed step on each Step, whatever timeScale is,
			// instead of reading the real clock as Unity does.
			Time.realtimeSinceStartup += FrameTime;
			// deltaTime is always the fixed step times timeScale, never a measured frame duration
			// as in Unity.
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			List<MonoBehaviour> behaviours = Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in behaviours) {
				if (b.awoken && !b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) {
					b.started = true;
					Call(b, "Start", null, false);
				}
			}
			foreach (MonoBehaviour b in behaviours) {
				if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) {
					Call(b, "Update", null, false);
				}
			}
			foreach (Coroutine c in coroutines.ToList()) {
				if (!c.done && c.steppedFrame != frame && Ready(c)) {
					Advance(c);
				}
			}
			coroutines.RemoveAll(c => c.done);
			foreach (KeyValuePair<float, Action> timer in invokes.Where(t => t.Key <= Time.time).ToList()) {
				invokes.Remove(timer);
				timer.Value();
			}
			foreach (GameObject g in Live().Where(g => g.activeInHierarchy)) {
				foreach (AudioSource a in g.components.OfType<AudioSource>()) {
					a.Tick(Time.deltaTime);
				}
			}
			Physics.DetectTriggers();
			while (pendingDestroy.Count > 0) {
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				if (o is GameObject) {
					DestroyNow((GameObject)o);
				} else if (o is Component && !o.destroyed) {
					Component c = (Component)o;
					Disable(c, true);
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
			Input.prevMouse = Input.mouse;
			Input.keys.Clear();
			if (pendingLevel != null) {
				LoadLevel(pendingLevel);
			}
		}

		public static void Run(float seconds) {
			for (float t = 0; t < seconds - FrameTime / 2 && !quit; t += FrameTime) {
				Step();
			}
		}

		internal static void ScheduleDestroy(Object o) {
			if (!ReferenceEquals(o, null) && !o.destroyed && !pendingDestroy.Contains(o)) {
				pendingDestroy.Add(o);
			}
		}

		static void Disable(Component c, bool destroying) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awoken && !b.destroyed) {
				if (b.enabled && b.gameObject.activeInHierarchy) {
					Call(b, "OnDisable", null, false);
				}
				if (destroying) {
					Call(b, "OnDestroy", null, false);
				}
			}
			coroutines.ForEach(co => co.done |= co.owner == c);
			if (destroying) {
				invokes.RemoveAll(t => t.Value.Target is InvokeTarget && ((InvokeTarget)t.Value.Target).owner == c);
			}
		}

		static void DestroyNow(GameObject go) {
			if (go.destroyed) {
				return;
			}
			List<GameObject> tree = Tree(go);
			foreach (GameObject g in tree) {
				foreach (Component c in g.components.ToList()) {
					Disable(c, true);
				}
			}
			foreach (GameObject g in tree) {
				g.destroyed = true;
				g.components.ForEach(c => c.destroyed = true);
			}
			go.transform.Detach();
		}

		internal static void ActivationChanged(List<GameObject> tree, bool active) {
			if (building) {
				return;
			}
			foreach (GameObject g in tree) {
				if (active) {
					foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(m => m.awoken).ToList()) {
						if (b.enabled) {
							Call(b, "OnEnable", null, false);
						}
					}
					Wake(g);
				} else {
					foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
						if (b.enabled && b.awoken) {
							Call(b, "OnDisable", null, false);
						}
						coroutines.ForEach(co => co.done |= co.owner == b);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour behaviour, bool enabled) {
			MonoBehaviour b = behaviour as MonoBehaviour;
			if (b != null && !building && b.awoken && !b.gameObject.isAsset && b.gameObject.activeInHierarchy) {
				Call(b, enabled ? "OnEnable" : "OnDisable", null, false);
			}
		}

		internal static void Added(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !building && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) {
				Wake(c.gameObject);
			}
		}

		// Instantiate: clones the hierarchy, copies each component's serialized fields and points
		// references inside the hierarchy at their copies, then wakes the clone.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			foreach (GameObject g in Tree(source)) {
				GameObject n = new GameObject(g.name);
				n.tag = g.tag;
				n.layer = g.layer;
				n.active = g.active;
				map[g] = n;
				map[g.transform] = n.transform;
				if (g != source) {
					n.transform.SetParentRaw((Transform)map[g.transform.parent]);
				}
				n.transform.localPosition = g.transform.localPosition;
				n.transform.localRotation = g.transform.localRotation;
				n.transform.localScale = g.transform.localScale;
				foreach (Component c in g.components.Skip(1)) {
					Component copy = n.Attach((Component)Activator.CreateInstance(c.GetType(), true));
					map[c] = copy;
					pairs.Add(new KeyValuePair<Component, Component>(c, copy));
				}
			}
			foreach (KeyValuePair<Component, Component> p in pairs) {
				for (Type t = p.Key.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
					bool engineType = t.Assembly == typeof(Engine).Assembly;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (engineType || f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(SerializeField), false)) {
							// Values that are not Unity objects, arrays or generic lists are
							// assigned as they are, so an instance of a plain class ends up shared
							// by original and clone; Unity instead gives the clone its own copy of
							// [Serializable] classes.
							f.SetValue(p.Value, Remap(f.GetValue(p.Key), map));
						}
					}
				}
				if (p.Key is Behaviour) {
					((Behaviour)p.Value).enabled = ((Behaviour)p.Key).enabled;
				}
			}
			Transform root = (Transform)map[source.transform];
			if (position.HasValue) {
				root.position = position.Value;
				root.rotation = rotation.Value;
			}
			if (!building) {
				foreach (GameObject g in Tree(root.gameObject)) {
					if (g.activeInHierarchy) {
						Wake(g);
					}
				}
			}
			return map[original];
		}

		static object Remap(object value, Dictionary<Object, Object> map) {
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) {
				Object copy;
				if (map.TryGetValue(o, out copy)) {
					return copy;
				}
				// A Material or Mesh from outside the cloned hierarchy is duplicated here, whereas
				// Unity's Instantiate leaves the clone pointing at the same asset.
				return o is Material ? ((Material)o).Copy() : o is Mesh ? ((Mesh)o).Copy() : o;
			}
			Array array = value as Array;
			if (array != null) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) {
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) {
					copy.Add(Remap(item, map));
				}
				return copy;
			}
			return value;
		}

		// Finds a message's method as Unity does: most-derived class first, any visibility, with no
		// parameter or one that takes the argument.
		internal static MethodInfo FindMethod(Type type, string name, Type argType) {
			string key = type.FullName + ":" + name + ":" + argType;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) {
				return found;
			}
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					ParameterInfo[] ps = m.GetParameters();
					int required = ps.Count(p => !p.IsOptional);
					if (m.Name == name && (required == 0 || argType != null && required == 1 && Fits(ps[0].ParameterType, argType))) {
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		static bool Numeric(Type t) { return t == typeof(int) || t == typeof(float) || t == typeof(double); }

		static bool Fits(Type parameter, Type argument) {
			return parameter.IsAssignableFrom(argument) || Numeric(parameter) && Numeric(argument);
		}

		internal static bool Call(MonoBehaviour b, string name, object value, bool withArgument) {
			MethodInfo m = FindMethod(b.GetType(), name, withArgument && value != null ? value.GetType() : null);
			if (m == null) {
				return false;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) {
				args[i] = i == 0 && value != null ? (Numeric(ps[0].ParameterType) ? Convert.ChangeType(value, ps[0].ParameterType) : value) : ps[i].DefaultValue;
			}
			try {
				object result = m.Invoke(b, args);
				if (result is IEnumerator && (name == "Start" || withArgument)) {
					b.StartCoroutine((IEnumerator)result);
				}
			} catch (TargetInvocationException e) {
				LogException(e.InnerException);
			}
			return true;
		}

		internal static void LogException(Exception e) {
			string where = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			Output("error: " + e.GetType().Name + ": " + e.Message + " " + where);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (!owner.gameObject.activeInHierarchy || owner.destroyed) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static bool Ready(Coroutine c) {
			if (c.waitFor is WaitForSeconds) {
				return Time.time >= c.resumeAt;
			}
			if (c.waitFor is Coroutine) {
				return ((Coroutine)c.waitFor).done;
			}
			if (c.waitFor is WWW) {
				return ((WWW)c.waitFor).Wait();
			}
			return true;
		}

		static void Advance(Coroutine c) {
			c.steppedFrame = frame;
			while (true) {
				try {
					if (!c.routine.MoveNext()) {
						c.done = true;
						return;
					}
				} catch (Exception e) {
					LogException(e);
					c.done = true;
					return;
				}
				object y = c.routine.Current;
				if (y is IEnumerator) {
					y = StartCoroutine(c.owner, (IEnumerator)y);
				}
				c.waitFor = y;
				if (y is WaitForSeconds) {
					c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				}
				if (!(y is Coroutine) || !((Coroutine)y).done) {
					return;
				}
			}
		}

		class InvokeTarget {
			internal MonoBehaviour owner;
			internal string method;
			internal void Fire() {
				if (!owner.destroyed) {
					Call(owner, method, null, false);
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay) {
			invokes.Add(new KeyValuePair<float, Action>(Time.time + delay, new InvokeTarget { owner = owner, method = method }.Fire));
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	public static class Time {
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		internal static float levelStart;
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
	}

	public enum KeyCode { None, Escape, R }

	public static class Input {
		internal static bool mouse, prevMouse;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// Only button 0 is ever reported, so 1 and 2 always give false, unlike Unity, which
		/// reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouse; }
		/// <summary>
		/// Only the name "Fire1" maps to anything, and it maps to the left mouse button; any other
		/// name gives false here, where Unity looks the name up in its input settings.
		/// </summary>
		public static bool GetButtonDown(string button) { return button == "Fire1" && mouse && !prevMouse; }
		public static bool GetButtonUp(string button) { return button == "Fire1" && !mouse && prevMouse; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
	}

	public static class Application {
		public static string loadedLevelName { get; internal set; }

		public static void LoadLevel(string name) { Engine.pendingLevel = name; }

		public static void Quit() {
			Engine.quit = true;
			Engine.Output("quit");
		}

		/// <summary>
		/// Only writes the address to Output; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Output("open url: " + url); }
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 640 by 960 and writable; in Unity width and height are read-only and report the
		/// actual screen or window size.
		/// </summary>
		public static int width = 640;
		public static int height = 960;
		/// <summary>
		/// Stored but has no effect here; in Unity it sets how long before the device screen dims.
		/// </summary>
		public static int sleepTimeout;
	}

	public static class Debug {
		public static void Log(object message) { Engine.Output("log: " + message); }
		public static void LogError(object message) { Engine.Output("error: " + message); }
	}

	// Kept in a JSON file whose path is read from GAME_PREFS (default: prefs.json in the working folder).
	public static class PlayerPrefs {
		static string loadedPath;
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values() {
			string path = Environment.GetEnvironmentVariable("GAME_PREFS") ?? "prefs.json";
			if (path != loadedPath) {
				loadedPath = path;
				values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
			}
			return values;
		}

		static void Set(string key, string value) {
			Values()[key] = value;
			// Every set rewrites the whole file at once; Unity keeps changes in memory until
			// PlayerPrefs.Save or the application quits.
			File.WriteAllText(loadedPath, JsonSerializer.Serialize(values));
		}

		public static int GetInt(string key, int defaultValue = 0) {
			string v;
			return Values().TryGetValue(key, out v) && v.StartsWith("i:") ? int.Parse(v.Substring(2)) : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "") {
			string v;
			return Values().TryGetValue(key, out v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, "i:" + value); }
		public static void SetString(string key, string value) { Set(key, "s:" + value); }
	}
}
