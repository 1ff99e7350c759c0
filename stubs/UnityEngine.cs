// Stand-in for the Unity engine (UnityEngine), written for this project: only the members that
// src/ and the host call. There is no rendering, sound output or physics engine: a frame loop
// (Engine) that the host drives, trigger boxes, in-memory PlayerPrefs, and scenes that the host
// registers with the code that fills them. Positions of children don't turn with their parents.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static T FindObjectOfType<T>() where T : Component {
			return GameObject.all.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
		}

		/// <summary>
		/// Unity's Destroy takes any Object and removes it only after the current Update loop. This
		/// stub takes only a GameObject and at once removes it, its children and their scripts, so
		/// later code in the same frame no longer finds it.
		/// </summary>
		public static void Destroy(GameObject gameObject) {
			if (gameObject) {
				gameObject.Remove();
			}
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject gameObject = target as GameObject ?? ((Component)target).gameObject;
			gameObject.kept = true;
		}
	}

	public sealed class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool kept;
		bool active = true;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}

		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		/// <summary>
		/// Unity runs Awake, and OnEnable for an active object, inside AddComponent. Here the new
		/// script waits for the next Engine.Frame to be woken, and until then SendMessage passes
		/// over it.
		/// </summary>
		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			component.name = name;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		// As in Unity 4, inactive objects are passed over.
		public T GetComponentInChildren<T>() where T : Component {
			if (!activeInHierarchy) {
				return null;
			}
			return GetComponent<T>() ?? transform.children.Select(t => t.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
		}

		public static GameObject Find(string name) {
			return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) {
				Notify(value ? "OnEnable" : "OnDisable");
			}
		}

		public void SendMessage(string methodName, object value = null) {
			if (!Send(methodName, value)) {
				Debug.Log("SendMessage " + methodName + " has no receiver!");
			}
		}

		internal bool Send(string methodName, object value) {
			bool received = false;
			foreach (MonoBehaviour behaviour in Awoken()) {
				received |= behaviour.Call(methodName, value);
			}
			return received;
		}

		internal MonoBehaviour[] Awoken() {
			return components.OfType<MonoBehaviour>().Where(b => b.awoken).ToArray();
		}

		// Tells this object and its active children that they were enabled or disabled.
		void Notify(string message) {
			foreach (MonoBehaviour behaviour in Awoken()) {
				if (behaviour.enabled) {
					behaviour.Call(message);
				}
			}
			foreach (Transform child in transform.children.ToArray()) {
				if (child.gameObject.active) {
					child.gameObject.Notify(message);
				}
			}
		}

		internal void Remove() {
			bool live = activeInHierarchy;
			foreach (Transform child in transform.children.ToArray()) {
				child.gameObject.Remove();
			}
			foreach (MonoBehaviour behaviour in Awoken()) {
				if (live && behaviour.enabled) {
					behaviour.Call("OnDisable");
				}
				behaviour.Call("OnDestroy");
			}
			transform.parent = null;
			destroyed = true;
			components.ForEach(c => c.destroyed = true);
			all.Remove(this);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public string tag { get { return gameObject.tag; } }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;

		// Calls a method of the script by name, as Unity's messages do.
		internal bool Call(string methodName, object value = null) {
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) {
				return false;
			}
			method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
			return true;
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localEulerAngles;

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add(this);
				}
			}
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		/// <summary>
		/// Unity composes the parents' rotations; this sums their Euler angles, which agrees with
		/// Unity when every turn in the chain is about the y axis.
		/// </summary>
		public Vector3 forward {
			get {
				Vector3 angles = localEulerAngles;
				for (Transform t = parentTransform; t != null; t = t.parentTransform) {
					angles = angles + t.localEulerAngles;
				}
				double pitch = angles.x * Math.PI / 180, yaw = angles.y * Math.PI / 180;
				return new Vector3((float)(Math.Sin(yaw) * Math.Cos(pitch)), (float)-Math.Sin(pitch), (float)(Math.Cos(yaw) * Math.Cos(pitch)));
			}
		}

		public Transform FindChild(string name) {
			return children.FirstOrDefault(t => t.gameObject.name == name);
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			return a + (b - a) * Math.Max(0f, Math.Min(1f, t));
		}

		public static float Angle(Vector3 from, Vector3 to) {
			float lengths = from.magnitude * to.magnitude;
			if (lengths == 0) {
				return 0;
			}
			double cos = (from.x * to.x + from.y * to.y + from.z * to.z) / lengths;
			return (float)(Math.Acos(Math.Max(-1, Math.Min(1, cos))) * 180 / Math.PI);
		}

		public override string ToString() {
			return FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})");
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public override string ToString() {
			return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
		}
	}

	public class Material {
		public Color color = new Color(1, 1, 1);
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();
		// No camera renders here: a renderer is seen while it is enabled on an active object.
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class TextMesh : Component {
		public string text = "";
	}

	// A blank placeholder: a clip has only its name.
	public class AudioClip : Object {
		public AudioClip(string name) { this.name = name; }
	}

	// Each play prints a line naming the clip, standing for the sound that a player would hear.
	public class AudioSource : Component {
		public AudioClip clip;
		public float volume = 1;

		public void Play() {
			Debug.Log("Sound: " + clip.name + " at volume " + volume);
		}

		public void Stop() {
			Debug.Log("Sound stopped: " + clip.name);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
			Debug.Log("Sound: " + clip.name + " at " + position);
		}
	}

	// A box of the given size around the object's position.
	public class Collider : Component {
		public bool isTrigger;
		public Vector3 size = new Vector3(1, 1, 1);

		internal bool Overlaps(Collider other) {
			Vector3 d = transform.position - other.transform.position;
			Vector3 reach = (size + other.size) * 0.5f;
			return Math.Abs(d.x) <= reach.x && Math.Abs(d.y) <= reach.y && Math.Abs(d.z) <= reach.z;
		}
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public class Camera : Behaviour {
		public static Camera main {
			// Unity returns the first enabled camera tagged MainCamera; this getter ignores the
			// camera's enabled flag.
			get { return GameObject.all.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}
	}

	public static class Time {
		/// <summary>
		/// Unity measures each frame's real duration. Here every frame lasts exactly 1 /
		/// targetFrameRate seconds, or 1 / 60 while the rate is not above zero.
		/// </summary>
		public static float deltaTime { get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60); } }
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	// Kept in memory for the run.
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue) {
			object value;
			return prefs.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static void DeleteAll() { prefs.Clear(); }
	}

	public static class Application {
		public static int targetFrameRate = -1;
		public static string loadedLevelName = "";
		public static int loadedLevel = -1;
		static List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		static int levelToLoad = -1;

		// The host registers the scenes in build order, each with the code that fills it.
		public static void AddLevel(string name, Action fill) {
			levels.Add(new KeyValuePair<string, Action>(name, fill));
		}

		public static void LoadLevel(string name) {
			LoadLevel(levels.FindIndex(l => l.Key == name));
		}

		public static void LoadLevel(int index) {
			if (index < 0 || index >= levels.Count) {
				Debug.Log("The level couldn't be loaded because it has not been added to the build settings.");
			} else {
				levelToLoad = index;
			}
		}

		// At the end of a frame: all but the kept objects go, then the new scene is filled.
		internal static void LoadPending() {
			if (levelToLoad < 0) {
				return;
			}
			loadedLevel = levelToLoad;
			levelToLoad = -1;
			foreach (GameObject gameObject in GameObject.all.ToArray()) {
				if (!gameObject.kept && !gameObject.destroyed && gameObject.transform.parent == null) {
					gameObject.Remove();
				}
			}
			loadedLevelName = levels[loadedLevel].Key;
			levels[loadedLevel].Value();
		}

		internal static void Reset() {
			targetFrameRate = -1;
			loadedLevelName = "";
			loadedLevel = levelToLoad = -1;
			levels.Clear();
		}
	}

	// The player loop, driven by the host: one frame is 1 / targetFrameRate seconds.
	public static class Engine {
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		static MonoBehaviour[] Behaviours() {
			return GameObject.all.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
		}

		static bool Runs(MonoBehaviour behaviour) {
			return behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		public static void Frame() {
			foreach (MonoBehaviour behaviour in Behaviours()) {
				if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy) {
					behaviour.awoken = true;
					behaviour.Call("Awake");
					if (Runs(behaviour)) {
						behaviour.Call("OnEnable");
					}
				}
			}
			foreach (MonoBehaviour behaviour in Behaviours()) {
				if (behaviour.awoken && !behaviour.started && Runs(behaviour)) {
					behaviour.started = true;
					behaviour.Call("Start");
				}
			}
			Triggers();
			foreach (string message in new[] { "Update", "LateUpdate" }) {
				foreach (MonoBehaviour behaviour in Behaviours()) {
					if (behaviour.started && Runs(behaviour)) {
						behaviour.Call(message);
					}
				}
			}
			Application.LoadPending();
		}

		public static void Run(float seconds) {
			for (int frame = (int)Math.Round(seconds / Time.deltaTime); frame > 0; frame--) {
				Frame();
			}
		}

		// Two boxes, one of them a trigger, that start to overlap get OnTriggerEnter, and
		// OnTriggerStay on each later frame while they stay so.
		static void Triggers() {
			Collider[] colliders = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).ToArray();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < colliders.Length; i++) {
				for (int j = i + 1; j < colliders.Length; j++) {
					Collider a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && a.Overlaps(b)) {
						Tuple<Collider, Collider> pair = Tuple.Create(a, b);
						now.Add(pair);
						string message = touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
						a.gameObject.Send(message, b);
						b.gameObject.Send(message, a);
					}
				}
			}
			touching = now;
		}

		// Destroys every object, the kept ones too, and forgets the scenes.
		public static void Reset() {
			foreach (GameObject gameObject in GameObject.all.ToArray()) {
				if (!gameObject.destroyed && gameObject.transform.parent == null) {
					gameObject.Remove();
				}
			}
			touching.Clear();
			Application.Reset();
		}
	}

	public static class Social {
		public static ISocialPlatform Active;
		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore(long score, string board, Action<bool> callback) {
			Active.ReportScore(score, board, callback);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			Active.ReportProgress(achievementID, progress, callback);
		}
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}
}
