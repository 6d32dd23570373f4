// Stand-in for the UnityEngine scripting API (not the engine): only the members that src/ calls,
// plus Engine, the little that start/ needs to run frames. Nothing is rendered or heard; what a
// player would see or hear is printed, one line each with the game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public class Object {
	public string name;
	internal bool destroyed;

	public static implicit operator bool (Object o) { return (object)o != null && !o.destroyed; }

	public static void Destroy (Object obj) { Destroy(obj, 0); }

	/// <summary>
	/// Only a GameObject can be destroyed in this stub, since a component passed in fails the cast,
	/// unlike Unity, which then removes just that component.
	/// </summary>
	public static void Destroy (Object obj, float t) { Engine.destroys.Add(Tuple.Create((GameObject)obj, Time.time + t)); }

	public static Object[] FindObjectsOfType (Type type) {
		var found = Engine.live.SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).ToArray();
		var result = (Object[])Array.CreateInstance(type, found.Length);
		Array.Copy(found, result, found.Length);
		return result;
	}

	// The copy's scripts start fresh: constructors run, public fields come from the original, and a
	// reference into the original's hierarchy points at the same part of the copy.
	public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
		var map = new Dictionary<Object, Object>();
		GameObject copy = Engine.Copy(original as GameObject ?? ((Component)original).gameObject, map);
		foreach (var pair in map)
			foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				object v = f.GetValue(pair.Key);
				Object mapped;
				f.SetValue(pair.Value, v is Object && map.TryGetValue((Object)v, out mapped) ? mapped : v);
			}
		copy.transform.position = position;
		copy.transform.eulerAngles = rotation.eulerAngles;
		foreach (var b in map.Values.OfType<MonoBehaviour>()) Engine.Awake(b);
		return map[original];
	}
}

public class GameObject : Object {
	public string tag = "Untagged";
	public Transform transform;
	internal List<Component> components = new List<Component>();
	internal bool prefab;

	public GameObject (string name) {
		this.name = name;
		transform = AddComponent<Transform>();
		Engine.live.Add(this);
	}

	/// <summary>
	/// An undefined tag just compares unequal in this stub, unlike Unity, which reports an error
	/// for a tag missing from its tag list.
	/// </summary>
	public bool CompareTag (string tag) { return this.tag == tag; }

	public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }

	public Component AddComponent (Type componentType) {
		var c = (Component)Activator.CreateInstance(componentType);
		c.gameObject = this;
		components.Add(c);
		if (c is MonoBehaviour && !prefab && !Engine.loading) Engine.Awake((MonoBehaviour)c);
		return c;
	}

	public T GetComponent<T> () where T : Component { return components.OfType<T>().FirstOrDefault(); }
}

public class Component : Object {
	public GameObject gameObject;
	public Transform transform { get { return gameObject.transform; } }
	public Renderer renderer { get { return GetComponent<Renderer>(); } }
	public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T>(); }
}

public class Transform : Component {
	public Vector3 localPosition;
	public Vector3 eulerAngles;
	internal Transform parentTransform;
	internal List<Transform> children = new List<Transform>();

	public Vector3 position {
		// World position is the parent's plus the local one, with no rotation or scale, unlike
		// Unity, where the parent's rotation and scale also move the child.
		get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
		set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
	}

	// Like the engine's, setting the parent keeps the world position.
	public Transform parent {
		get { return parentTransform; }
		set { Vector3 p = position; Attach(value); position = p; }
	}

	internal void Attach (Transform p) {
		if (parentTransform != null) parentTransform.children.Remove(this);
		parentTransform = p;
		if (p != null) p.children.Add(this);
	}
}

public class MonoBehaviour : Component {
	internal bool awoken, started;

	public void StartCoroutine (IEnumerator routine) { Engine.StartRoutine(this, routine); }

	public void StartCoroutine_Auto (IEnumerator routine) { Engine.StartRoutine(this, routine); }

	public void InvokeRepeating (string methodName, float time, float repeatRate) {
		Engine.invokes.Add(new Engine.Invoke { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });
	}
}

public class Collider : Component {
	public float radius = 0.5f;
}

public class Material : Object {
	public Vector2 mainTextureOffset;
}

public class Renderer : Component {
	public bool enabled = true;
	public Material sharedMaterial;
	bool ownMaterial;

	public Material material {
		get {
			if (!ownMaterial) { sharedMaterial = new Material { mainTextureOffset = sharedMaterial.mainTextureOffset }; ownMaterial = true; }
			return sharedMaterial;
		}
	}
}

public class Camera : Component {
	public float fieldOfView = 60;

	// Perspective camera looking along +z; p.z is the depth in front of the camera.
	public Vector3 ScreenToWorldPoint (Vector3 p) {
		float unitsPerPixel = p.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) / (Screen.height / 2f);
		Vector3 c = transform.position;
		return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
	}
}

public class AudioClip : Object {
	public float length;
}

public enum AudioRolloffMode { Logarithmic, Linear }

public class AudioSource : Component {
	public AudioClip clip;
	public float volume = 1, pitch = 1;
	public AudioRolloffMode rolloffMode;
	public void Play () { Engine.Show("play " + clip.name); }
	public void Stop () { Engine.Show("stop " + clip.name); }
}

public struct Vector2 {
	public float x, y;
	public Vector2 (float x, float y) { this.x = x; this.y = y; }
}

public struct Vector3 {
	public float x, y, z;
	public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
	public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	public override string ToString () { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
}

public struct Quaternion {
	public Vector3 eulerAngles;
	public static Quaternion identity { get { return new Quaternion(); } }
}

public struct Color {
	public float r, g, b, a;
	public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public static class Mathf {
	public const float Rad2Deg = (float)(180 / Math.PI);
	public const float Deg2Rad = (float)(Math.PI / 180);
	public static float Sin (float f) { return (float)Math.Sin(f); }
	public static float Cos (float f) { return (float)Math.Cos(f); }
	public static float Atan2 (float y, float x) { return (float)Math.Atan2(y, x); }
	public static float Abs (float f) { return Math.Abs(f); }
	public static int FloorToInt (float f) { return (int)Math.Floor(f); }
	public static int CeilToInt (float f) { return (int)Math.Ceiling(f); }
	public static float Clamp (float value, float min, float max) { return value < min ? min : value > max ? max : value; }
	public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp(t, 0, 1); }

	// Eases current toward target along the shorter way round, about smoothTime to get most of the
	// way there.
	public static float SmoothDampAngle (float current, float target, ref float currentVelocity, float smoothTime) {
		// The incoming currentVelocity is ignored and only written back, unlike Unity, whose
		// SmoothDampAngle carries that velocity from call to call.
		float gap = ((target - current) % 360 + 540) % 360 - 180;
		float step = gap * (1 - (float)Math.Exp(-Time.deltaTime / smoothTime));
		currentVelocity = Time.deltaTime > 0 ? step / Time.deltaTime : 0;
		return current + step;
	}
}

public static class Random {
	static System.Random generator = new System.Random();
	public static int seed { set { generator = new System.Random(value); } }
	public static int Range (int min, int max) { return max <= min ? min : generator.Next(min, max); }
	public static float Range (float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
}

public static class Time {
	public static float time, deltaTime, timeSinceLevelLoad, timeScale = 1;
	// Frames per second of game time; the stand-in always steps frames at this fixed rate.
	public static int captureFramerate = 60;
}

public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2 }

public static class Screen {
	public static int width = 480, height = 800, sleepTimeout;
	public static ScreenOrientation orientation = ScreenOrientation.Portrait;
}

public static class Input {
	public static Vector3 acceleration;
	public static float horizontalAxis;
	/// <summary>
	/// Any other axis name gives 0 in this stub, unlike Unity, which throws for an axis that is not
	/// set up.
	/// </summary>
	public static float GetAxis (string axisName) { return axisName == "Horizontal" ? horizontalAxis : 0; }
}

public class AsyncOperation { }

public class WaitForSeconds {
	internal float seconds;
	public WaitForSeconds (float seconds) { this.seconds = seconds; }
}

public class HideInInspector : Attribute { }

public static class Debug {
	public static void Log (object message) { Engine.Show("log " + message); }
}

public static class Application {
	public static List<Action> levels = new List<Action>();
	// Seconds of game time that LoadLevelAsync takes.
	public static float loadTime;
	internal static int pendingLevel = -1;
	internal static float pendingAt;

	public static void LoadLevel (int index) {
		foreach (GameObject g in Engine.live.ToArray()) Engine.Kill(g);
		Engine.destroys.Clear();
		Engine.loading = true;
		levels[index]();
		Engine.loading = false;
		Time.timeSinceLevelLoad = 0;
		foreach (MonoBehaviour b in Engine.Scripts()) Engine.Awake(b);
	}

	public static AsyncOperation LoadLevelAsync (int index) {
		pendingLevel = index;
		pendingAt = Time.time + loadTime;
		return new AsyncOperation();
	}

	public static void OpenURL (string url) { Engine.Show("open " + url); }
}

// Kept in a key=value file, written on Save.
public static class PlayerPrefs {
	static string path;
	static Dictionary<string, int> values = new Dictionary<string, int>();

	public static void Open (string file) {
		path = file;
		values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
	}

	public static bool HasKey (string key) { return values.ContainsKey(key); }
	public static int GetInt (string key) { int v; return values.TryGetValue(key, out v) ? v : 0; }
	public static void SetInt (string key, int value) { values[key] = value; }
	/// <summary>
	/// Values reach the file only when Save is called in this stub, unlike Unity, which also writes
	/// them when the application quits.
	/// </summary>
	public static void Save () { File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value)); }
}

public static class Engine {
	public static List<GameObject> live = new List<GameObject>();
	internal static bool loading;
	internal static List<Tuple<GameObject, float>> destroys = new List<Tuple<GameObject, float>>();
	internal static List<Invoke> invokes = new List<Invoke>();
	static List<Routine> routines = new List<Routine>();
	static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
	static Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
	static int frame;

	internal class Invoke { public MonoBehaviour owner; public string method; public float next, rate; }
	class Routine { public MonoBehaviour owner; public IEnumerator body; public float wakeAt; public int frame; }

	public static void Show (string what) {
		Console.WriteLine(Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "  " + what);
	}

	public static void Frame () {
		frame++;
		Time.deltaTime = Time.timeScale / Time.captureFramerate;
		Time.time += Time.deltaTime;
		Time.timeSinceLevelLoad += Time.deltaTime;
		foreach (MonoBehaviour b in Scripts()) if (!b.started) { b.started = true; Call(b, "Start"); }
		// FixedUpdate runs once each frame in this stub, unlike Unity, which runs it on its own
		// fixed timestep, none or several times a frame.
		Broadcast("FixedUpdate");
		Physics();
		Broadcast("Update");
		foreach (Invoke i in invokes.ToArray())
			if (Time.time >= i.next) { i.next += i.rate; Call(i.owner, i.method); }
		foreach (Routine r in routines.ToArray())
			if (r.frame < frame && Time.time >= r.wakeAt) Step(r);
		foreach (var d in destroys.ToArray())
			if (Time.time >= d.Item2) { destroys.Remove(d); Kill(d.Item1); }
		if (Application.pendingLevel >= 0 && Time.time >= Application.pendingAt) {
			int level = Application.pendingLevel;
			Application.pendingLevel = -1;
			Application.LoadLevel(level);
		}
	}

	public static void Broadcast (string method) {
		foreach (MonoBehaviour b in Scripts()) if (b.started) Call(b, method);
	}

	// Calls a script's method by name, public or not, as the engine does.
	public static void Call (MonoBehaviour b, string method, params object[] args) {
		if (b.destroyed) return;
		var key = Tuple.Create(b.GetType(), method);
		MethodInfo m;
		if (!methods.TryGetValue(key, out m))
			methods[key] = m = b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		if (m != null) m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
	}

	// A prefab is kept out of the scene: it does not run, collide or show up in FindObjectsOfType.
	public static Transform Prefab (GameObject g) {
		g.prefab = true;
		live.Remove(g);
		foreach (Transform child in g.transform.children) Prefab(child.gameObject);
		return g.transform;
	}

	internal static MonoBehaviour[] Scripts () {
		return live.SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();
	}

	internal static void Awake (MonoBehaviour b) {
		if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
	}

	internal static void StartRoutine (MonoBehaviour owner, IEnumerator body) {
		var r = new Routine { owner = owner, body = body };
		routines.Add(r);
		Step(r);
	}

	static void Step (Routine r) {
		r.frame = frame;
		if (!r.body.MoveNext()) { routines.Remove(r); return; }
		var wait = r.body.Current as WaitForSeconds;
		r.wakeAt = Time.time + (wait == null ? 0 : wait.seconds);
	}

	internal static GameObject Copy (GameObject original, Dictionary<Object, Object> map) {
		var copy = new GameObject(original.name);
		map[original] = copy;
		map[original.transform] = copy.transform;
		foreach (Component c in original.components.Skip(1)) {
			var n = (Component)Activator.CreateInstance(c.GetType());
			n.gameObject = copy;
			copy.components.Add(n);
			map[c] = n;
		}
		foreach (Transform child in original.transform.children.ToArray())
			Copy(child.gameObject, map).transform.Attach(copy.transform);
		return copy;
	}

	internal static void Kill (GameObject g) {
		if (g.destroyed) return;
		foreach (Transform child in g.transform.children.ToArray()) Kill(child.gameObject);
		g.transform.Attach(null);
		g.destroyed = true;
		foreach (Component c in g.components) c.destroyed = true;
		live.Remove(g);
		routines.RemoveAll(r => r.owner.destroyed);
		invokes.RemoveAll(i => i.owner.destroyed);
	}

	// Live colliders that come to overlap send OnTriggerEnter to the scripts on both sides.
	static void Physics () {
		Collider[] all = live.SelectMany(g => g.components).OfType<Collider>().ToArray();
		var now = new HashSet<Tuple<Collider, Collider>>();
		for (int i = 0; i < all.Length; i++)
			for (int j = i + 1; j < all.Length; j++) {
				Collider a = all[i], b = all[j];
				// Every collider is a sphere and any overlapping pair reports, unlike Unity, where
				// OnTriggerEnter also needs a trigger collider and a rigidbody on one side.
				if ((a.transform.position - b.transform.position).magnitude >= a.radius + b.radius) continue;
				var pair = Tuple.Create(a, b);
				now.Add(pair);
				if (touching.Contains(pair)) continue;
				foreach (MonoBehaviour s in a.gameObject.components.OfType<MonoBehaviour>().ToArray()) Call(s, "OnTriggerEnter", b);
				foreach (MonoBehaviour s in b.gameObject.components.OfType<MonoBehaviour>().ToArray()) Call(s, "OnTriggerEnter", a);
			}
		touching = now;
	}
}
}
