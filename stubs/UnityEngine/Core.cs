// A plain stand-in for the Unity engine's core, written for this project so that the game's scripts
// build and run on .NET: objects and components, the frame loop that the host drives, coroutines,
// invokes, scenes, resources, player prefs, input and cameras. It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

	public class Object
	{
		static int nextId;
		[NonSerialized] internal int id = ++nextId;
		[NonSerialized] internal bool destroyed;
		string objName = "";
		public virtual string name { get { return objName; } set { objName = value; } }
		internal Object CloneShallow() { Object o = (Object)MemberwiseClone(); o.id = ++nextId; o.destroyed = false; return o; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o == null ? destroyed : ReferenceEquals(this, o); }
		public override int GetHashCode() { return id; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) Engine.destroyQueue.Add(new KeyValuePair<double, Object>(Engine.now + t, obj)); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go) go.transform.root.gameObject.keep = true;
		}
		public static Object Instantiate(Object original) { return Engine.Clone(original); }
		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Engine.all.ToArray())
				if (go.activeInHierarchy)
				{
					if (go is T g) list.Add(g);
					foreach (Component c in go.comps) if (c is T tc) list.Add(tc);
				}
			return list.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool selfActive = true, asset, keep;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			transform = new Transform();
			transform.go = this;
			comps.Add(transform);
			if (register) Engine.all.Add(this);
		}

		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || asset || !selfActive) return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			bool was = activeInHierarchy;
			selfActive = value;
			if (Engine.building > 0 || was == activeInHierarchy) return;
			if (value) Engine.ActivateTree(this); else Engine.DeactivateTree(this);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool inactive, List<T> list)
		{
			if (!inactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.comps) if (c is T tc && !c.destroyed) list.Add(tc);
			foreach (Transform child in t.children) Collect(child, inactive, list);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.type) == null) AddComponent(rc.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			Engine.Attach(this, c);
			if (Engine.building == 0 && activeInHierarchy) Engine.Activate(c);
			return c;
		}

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		/// <summary>
		/// The options argument is ignored, so a message that no script takes is dropped silently,
		/// where Unity logs an error under RequireReceiver; it is also delivered when the object is
		/// inactive, which Unity does not do.
		/// </summary>
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, method, value);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject root in Engine.all.ToArray())
					if (root.transform.parent == null && root.name == parts[0] && root.activeInHierarchy)
					{
						Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in Engine.all.ToArray())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public void SendMessage(string method, object value) { go.SendMessage(method, value); }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Renderer renderer { get { return go.renderer; } }
		// Hooks for the engine's own component types: after the component is added or copied, and when destroyed.
		internal virtual void OnAttached() { }
		internal virtual void OnDetached() { }
		// Called when the component's object becomes active in the hierarchy.
		internal virtual void OnActivated() { }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb && Engine.building == 0 && gameObject.activeInHierarchy)
				{
					if (value) Engine.Activate(mb); else Engine.Deactivate(mb, false);
				}
			}
		}
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator it;
		internal int kind;   // 0 next frame, 1 until a time, 2 next fixed step
		internal double due;
		internal long frame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, onEnabled;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			return Engine.StartRoutine(this, (IEnumerator)Engine.Call(this, methodName, value), methodName);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.routines) if (c.owner == this && c.name == methodName) c.done = true;
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, name = methodName, due = Engine.now + time, repeat = repeatRate });
		}
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.name == methodName); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class Transform : Component, IEnumerable
	{
		Vector3 localPos, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			if (p != null) { Vector3 ps = p.lossyScale; scale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z); }
			localScl = scale;
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children) if (c.name == part && !c.destroyed) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localRot * Vector3.Scale(localScl, p) + localPos;
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = (parentT == null ? p : parentT.InverseTransformPoint(p)) - localPos;
			v = Quaternion.Inverse(localRot) * v;
			return new Vector3(v.x / localScl.x, v.y / localScl.y, v.z / localScl.z);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentT == null ? m : parentT.localToWorldMatrix * m;
			}
		}
		// The inverse mapping as a matrix: its columns are where the world axes and origin land locally.
		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Vector3 o = InverseTransformPoint(Vector3.zero), x = InverseTransformPoint(Vector3.right) - o, y = InverseTransformPoint(Vector3.up) - o, z = InverseTransformPoint(Vector3.forward) - o;
				return new Matrix4x4 { m00 = x.x, m10 = x.y, m20 = x.z, m01 = y.x, m11 = y.y, m21 = y.z, m02 = z.x, m12 = z.y, m22 = z.z, m03 = o.x, m13 = o.y, m23 = o.z, m33 = 1 };
			}
		}
	}

	public static class Time
	{
		public static float time { get { return (float)Engine.now; } }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Fixed at 0.02 seconds and read-only in this stub, while Unity lets a script set
		/// fixedDeltaTime.
		/// </summary>
		public static float fixedDeltaTime { get { return Engine.Step; } }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Application
	{
		/// <summary>
		/// The host sets this, and it starts as Android (EngineHost.Reset restores that value); in
		/// Unity the property is read-only and reports the platform the game actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isPlaying { get { return true; } }
		public static void LoadLevel(string name) { Engine.nextScene = name; }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		/// <summary>
		/// Only assets that a host put in through Register, under exactly this path, can be found,
		/// and everything else gives null; Unity loads from the project's Resources folders and has
		/// no Register.
		/// </summary>
		public static Object Load(string path)
		{
			Object o;
			return assets.TryGetValue(path, out o) ? o : null;
		}
		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go) EngineHost.Prefab(go);
			assets[path] = asset;
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Only ints are stored, in memory for this process, and they are cleared by DeleteAll or
		/// EngineHost.Reset; Unity writes prefs to disk so they last between runs, and it also
		/// stores floats and strings.
		/// </summary>
		internal static Dictionary<string, int> values = new Dictionary<string, int>();
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }
	}

	/// <summary>
	/// Holds only a position; Unity's Touch also carries a finger id, a phase and deltas.
	/// </summary>
	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		static Vector2[] touches = new Vector2[0];
		public static bool multiTouchEnabled { get; set; }
		/// <summary>
		/// The host sets this value; in Unity it is read-only and comes from the device's sensor.
		/// </summary>
		public static Vector3 acceleration { get; set; }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return new Touch { position = touches[index] }; }
		// Host side: the fingers now on the screen, in screen pixels.
		public static void SetTouches(params Vector2[] screenPositions) { touches = screenPositions ?? new Vector2[0]; }
	}

	public static class Screen
	{
		/// <summary>
		/// Always reports a 1280 by 720 screen, where Unity reports the real window or display
		/// size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		/// <summary>
		/// When no enabled camera is tagged MainCamera, this stub returns the first camera found,
		/// enabled or not and whatever its tag, where Unity returns null; with no camera at all it
		/// also returns null.
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera[] cams = FindObjectsOfType<Camera>();
				foreach (Camera c in cams) if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return cams.Length > 0 ? cams[0] : null;
			}
		}
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		/// <summary>
		/// Always maps as an orthographic camera of half-height orthographicSize and passes z
		/// through as distance along the camera's forward; Unity also projects for perspective
		/// cameras. For example, with size 5 and a 1280 by 720 screen, viewport x 1 lands 5 × 16/9
		/// ≈ 8.9 units to the camera's right.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = orthographicSize;
			Vector3 local = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			float h = orthographicSize;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(local.x / (2f * h * aspect) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Print("[log] " + message); }
		/// <summary>
		/// Draws nothing; in Unity the line shows in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type type;
		public RequireComponent(Type type) { this.type = type; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	// What the host (the example, the tests) uses to drive the engine: scenes, assets, frames and messages.
	public static class EngineHost
	{
		public static Action<string> Output = Console.WriteLine;
		public static void Print(string line) { if (Output != null) Output(line); }
		// As in Unity, a script's exception is logged and the frame goes on.
		public static void Report(Exception e)
		{
			Print("[exception] " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
		}
		public static string SceneName { get; internal set; }

		public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }
		public static void Build(Action build)
		{
			int first = Engine.all.Count;
			Engine.building++;
			try { build(); }
			finally { Engine.building--; }
			if (Engine.building > 0) return;
			foreach (GameObject go in Engine.all.GetRange(first, Engine.all.Count - first).ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.comps.ToArray()) if (!c.destroyed && go.activeInHierarchy) Engine.Activate(c);
		}
		public static GameObject Prefab(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.asset = true;
				Engine.all.Remove(t.gameObject);
			}
			return go;
		}
		public static void Start(string scene)
		{
			Engine.nextScene = scene;
			Engine.LoadPending();
		}
		public static void Reset()
		{
			foreach (GameObject go in Engine.all.ToArray())
			{
				go.destroyed = true;
				foreach (Component c in go.comps) { c.destroyed = true; c.OnDetached(); }
			}
			Engine.all.Clear();
			Engine.behaviours.Clear();
			Engine.routines.Clear();
			Engine.invokes.Clear();
			Engine.destroyQueue.Clear();
			Engine.messages.Clear();
			Engine.now = 0;
			Engine.fixedTime = 0;
			Engine.frame = 0;
			Engine.nextScene = null;
			Time.timeScale = 1f;
			Time.deltaTime = 0f;
			PlayerPrefs.DeleteAll();
			Input.SetTouches();
			Input.acceleration = Vector3.zero;
			Application.platform = RuntimePlatform.Android;
			PhoneApp.PhoneActivity.AnswerPaid = false;
			SceneName = null;
		}
		public static void Frame() { Engine.Frame(); }
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / Engine.Step);
			for (int i = 0; i < frames; i++) Engine.Frame();
		}
		public static GameObject[] Roots()
		{
			return Engine.all.FindAll(go => go.transform.parent == null && !go.destroyed).ToArray();
		}
		public static void SendApplicationPause(bool pause)
		{
			foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
				if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Engine.Call(mb, "OnApplicationPause", pause);
		}
		public static void UnitySendMessage(string objectName, string method, string message)
		{
			Engine.messages.Add(new[] { objectName, method, message });
		}
	}

	internal static class Engine
	{
		public const float Step = 0.02f;
		public static double now, fixedTime;
		public static long frame;
		public static int building;
		public static string nextScene;
		public static List<GameObject> all = new List<GameObject>();
		public static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		public static List<Coroutine> routines = new List<Coroutine>();
		public static List<Invocation> invokes = new List<Invocation>();
		public static List<KeyValuePair<double, Object>> destroyQueue = new List<KeyValuePair<double, Object>>();
		public static List<string[]> messages = new List<string[]>();
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public class Invocation { public MonoBehaviour owner; public string name; public double due; public float repeat; }

		public static void Attach(GameObject go, Component c)
		{
			c.go = go;
			go.comps.Add(c);
			if (c is MonoBehaviour mb && !go.asset) behaviours.Add(mb);
			c.OnAttached();
		}

		// Finds a method by name on the type or its bases, any visibility; one with a parameter is preferred when a value is given.
		static MethodInfo Find(Type type, string name, bool withArg)
		{
			string key = type.FullName + "." + name + withArg;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && (m == null || (mi.GetParameters().Length == 1) == withArg)) m = mi;
			methods[key] = m;
			return m;
		}
		public static object Call(Component c, string name, object arg)
		{
			MethodInfo m = Find(c.GetType(), name, arg != null);
			if (m == null) return null;
			try { return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { EngineHost.Report(e.InnerException); return null; }
		}

		public static void Activate(Component c)
		{
			c.OnActivated();
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
			if (mb.enabled && !mb.onEnabled && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.onEnabled = true; Call(mb, "OnEnable", null); }
		}
		public static void Deactivate(MonoBehaviour mb, bool stopRoutines)
		{
			if (stopRoutines) StopRoutines(mb);
			if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable", null); }
		}
		public static void StopRoutines(MonoBehaviour mb) { foreach (Coroutine r in routines) if (r.owner == mb) r.done = true; }
		public static void ActivateTree(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.comps.ToArray()) if (go.activeInHierarchy) Activate(c);
			foreach (Transform t in go.transform.children.ToArray()) ActivateTree(t.gameObject);
		}
		public static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.comps.ToArray()) if (c is MonoBehaviour mb) Deactivate(mb, true);
			foreach (Transform t in go.transform.children.ToArray()) if (t.gameObject.selfActive) DeactivateTree(t.gameObject);
		}

		public static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator it, string name)
		{
			Coroutine r = new Coroutine { owner = owner, it = it, name = name };
			if (it == null) { r.done = true; return r; }
			routines.Add(r);
			Advance(r);
			return r;
		}
		static void Advance(Coroutine r)
		{
			if (r.done) return;
			bool more = false;
			try { more = r.owner && r.it.MoveNext(); }
			catch (Exception e) { EngineHost.Report(e); }
			if (!more) { r.done = true; return; }
			object y = r.it.Current;
			r.frame = frame;
			if (y is WaitForSeconds w) { r.kind = 1; r.due = now + w.seconds; }
			else if (y is WaitForFixedUpdate) r.kind = 2;
			else r.kind = 0;
		}
		static void Resume(int kind)
		{
			foreach (Coroutine r in routines.ToArray())
			{
				if (r.done || r.kind != kind) continue;
				if (kind == 0 && r.frame >= frame) continue;
				if (kind == 1 && r.due > now + 1e-6) continue;
				Advance(r);
			}
			routines.RemoveAll(r => r.done);
		}

		static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy; }
		static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (Runs(mb) && mb.started) Call(mb, name, null);
		}

		public static void Frame()
		{
			frame++;
			foreach (string[] m in messages.ToArray())
			{
				messages.Remove(m);
				GameObject target = GameObject.Find(m[0]);
				if (target) target.SendMessage(m[1], m[2]);
			}
			float dt = Step * Time.timeScale;
			Time.deltaTime = dt;
			now += dt;
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (Runs(mb) && !mb.started)
				{
					mb.started = true;
					object r = Call(mb, "Start", null);
					if (r is IEnumerator it) StartRoutine(mb, it, null);
				}
			while (fixedTime + Step <= now + 1e-6)
			{
				fixedTime += Step;
				CallAll("FixedUpdate");
				Physics.Simulate(Step);
				Resume(2);
			}
			CallAll("Update");
			foreach (Invocation inv in invokes.ToArray())
			{
				if (inv.due > now + 1e-6 || !invokes.Contains(inv)) continue;
				if (inv.repeat > 0f) inv.due += inv.repeat; else invokes.Remove(inv);
				if (inv.owner) Call(inv.owner, inv.name, null); else invokes.Remove(inv);
			}
			Resume(0);
			Resume(1);
			CallAll("LateUpdate");
			foreach (KeyValuePair<double, Object> d in destroyQueue.ToArray())
				if (d.Key <= now + 1e-6) { destroyQueue.Remove(d); DestroyNow(d.Value); }
			behaviours.RemoveAll(mb => mb.destroyed);
			LoadPending();
		}

		public static void LoadPending()
		{
			if (nextScene == null) return;
			string name = nextScene;
			nextScene = null;
			foreach (GameObject go in all.ToArray()) if (go.transform.parent == null && !go.keep) DestroyNow(go);
			behaviours.RemoveAll(mb => mb.destroyed);
			EngineHost.SceneName = name;
			EngineHost.Print("[scene] " + name);
			Action build;
			if (scenes.TryGetValue(name, out build)) EngineHost.Build(build);
			else EngineHost.Print("[scene] no scene named " + name);
		}

		public static void DestroyNow(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				if (c == null) { obj.destroyed = true; return; }
				if (c is MonoBehaviour mb) { Deactivate(mb, true); Call(mb, "OnDestroy", null); }
				c.destroyed = true;
				c.OnDetached();
				c.gameObject.comps.Remove(c);
				return;
			}
			if (go.activeInHierarchy) DeactivateTree(go);
			if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
			DestroyTree(go);
		}
		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.comps.ToArray())
			{
				if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
				c.destroyed = true;
				c.OnDetached();
			}
			go.destroyed = true;
			all.Remove(go);
			invokes.RemoveAll(i => i.owner == null || i.owner.go == go);
			foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
		}

		// Instantiate: a deep copy of the hierarchy; references into the original hierarchy point at the copies.
		public static Object Clone(Object original)
		{
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) return original.CloneShallow();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(srcGo, null, map);
			root.name = srcGo.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component src) CopyFields(src, (Component)p.Value, map);
			foreach (KeyValuePair<Object, Object> p in map) if (p.Value is Component c) c.OnAttached();
			if (building == 0) ActivateTree(root);
			return map[original];
		}
		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false) { layer = src.layer, tag = src.tag, selfActive = src.selfActive };
			all.Add(go);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.parentT = parent;
			if (parent != null) parent.children.Add(go.transform);
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = go;
				go.comps.Add(copy);
				if (copy is MonoBehaviour mb) behaviours.Add(mb);
				map[c] = copy;
			}
			foreach (Transform t in src.transform.children) if (!t.destroyed) CopyTree(t.gameObject, go.transform, map);
			return go;
		}
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (t.Assembly != engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
		}
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is Array a)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// Any other reference, such as an instance of a plain class or a dictionary, is shared
			// between the original and the copy, where Unity's Instantiate gives the copy its own
			// serialized copy of a serializable class and leaves dictionaries out.
			return v;
		}
	}
}
