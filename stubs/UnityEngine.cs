// Stand-in for the Unity engine, which can't be had here: objects, components, input, time and level loading as plain data and plain steps; no rendering, audio device or physics engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum PrimitiveType { Sphere }
	public enum ForceMode { Impulse }
	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public struct Vector3 {
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3(0, 0, 0), up = new Vector3(0, 1, 0), forward = new Vector3(0, 0, 1);

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static float Distance(Vector3 a, Vector3 b) {
			Vector3 d = a - b;
			return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0, 1); }
	}

	public struct Bounds { public Vector3 min, max; }
	public struct RaycastHit { public Vector3 point; }
	public struct Touch { public int fingerId; public Vector3 position; public TouchPhase phase; }

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public class Object {
		static int lastID;
		int id = ++lastID;
		public virtual string name { get; set; }

		public virtual int GetInstanceID() { return id; }

		/** Copies the GameObject behind original, each component with it, and gives the copy's part of original's kind */
		public static Object Instantiate(Object original) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.components.Clear();
			foreach(Component part in source.components) {
				Component clone = (Component)part.MemberwiseClone();
				clone.id = ++lastID;
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			return original is GameObject ? copy : copy.GetComponent(original.GetType());
		}
	}

	public class GameObject : Object {
		public static List<GameObject> all = new List<GameObject>();
		public List<Component> components = new List<Component>();
		public string tag;
		public int layer;
		public bool activeSelf = true;

		public GameObject(string name) {
			this.name = name;
			all.Add(this);
			AddComponent<Transform>();
		}

		public Transform transform { get { return GetComponent<Transform>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public static GameObject Find(string name) { return all.Find(g => g.activeSelf && g.name == name); }

		public static GameObject CreatePrimitive(PrimitiveType type) {
			GameObject primitive = new GameObject(type.ToString());
			primitive.AddComponent<Collider>();
			primitive.AddComponent<Renderer>();
			return primitive;
		}

		public virtual T AddComponent<T>() where T : Component, new() {
			T part = new T();
			part.gameObject = this;
			components.Add(part);
			return part;
		}

		public virtual T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public virtual Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }
		/// <summary>
		/// Sets only this object's flag; Unity's SetActiveRecursively also sets every child.
		/// </summary>
		public virtual void SetActiveRecursively(bool state) { activeSelf = state; }

		/** Calls the public method of that name on each component; a coroutine is started */
		public virtual void SendMessage(string methodName, object value = null) {
			foreach(Component part in components.ToArray()) {
				MethodInfo method = part.GetType().GetMethod(methodName);
				if(method == null)
					continue;
				// Only public methods are found here, while Unity also calls non-public ones. A
				// message that no component takes is skipped silently here; Unity's default
				// reports an error.
				object result = method.Invoke(part, method.GetParameters().Length == 0 ? null : new[] { value });
				if(result is IEnumerator routine)
					((MonoBehaviour)part).StartCoroutine(routine);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } }
		public Transform transform { get { return gameObject.transform; } }
		public Collider collider { get { return gameObject.collider; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public virtual T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component {
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 eulerAngles;

		public virtual void Rotate(Vector3 eulers) { eulerAngles = eulerAngles + eulers; }
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;

		public virtual void AddForce(Vector3 force, ForceMode mode) { velocity = velocity + force; }
		public virtual void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity = angularVelocity + torque; }
	}

	public class Collider : Component {
		public bool isTrigger;

		/** A box of the transform's scale around its position */
		public virtual Bounds bounds {
			get { return new Bounds { min = transform.position - transform.localScale * 0.5f, max = transform.position + transform.localScale * 0.5f }; }
		}
	}

	public class Renderer : Component { public bool enabled = true; }
	public class TrailRenderer : Renderer { }
	public class Behaviour : Component { public bool enabled = true; }
	public class GUIText : Behaviour { public string text; }
	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool isPlaying;

		public virtual void Play() { Console.WriteLine("[sound] " + clip.name); }
		public virtual void PlayOneShot(AudioClip clip) { Console.WriteLine("[sound] " + clip.name); }
	}

	public class Coroutine { }
	/// <summary>
	/// The seconds are ignored; a wait ends as soon as the routine is stepped.
	/// </summary>
	public class WaitForSeconds { public WaitForSeconds(float seconds) { } }

	public class MonoBehaviour : Behaviour {
		/** Runs the routine through at once: its waits elapse at once */
		public virtual Coroutine StartCoroutine(IEnumerator routine) {
			// Runs the whole routine inside this call, so code after any yield runs before
			// StartCoroutine returns; Unity resumes it over later frames.
			while(routine.MoveNext()) { }
			return new Coroutine();
		}
	}

	public class Camera : Behaviour {
		/// <summary>
		/// Looks the camera up by the object's name; Unity's Camera.main finds the first enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return GameObject.Find("Main Camera").GetComponent<Camera>(); } }

		/** Looks straight ahead, 100 screen pixels to a unit */
		public virtual Ray ScreenPointToRay(Vector3 point) { return new Ray(transform.position + new Vector3(point.x, point.y, 0) * 0.01f, Vector3.forward); }
	}

	public static class Physics {
		/** Hits the z = 0 plane, where all play happens */
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) {
			// Only the z = 0 plane is hit, never a collider, and a direction with z = 0 gives an
			// infinite distance and a miss; Unity's Raycast hits colliders.
			float along = -ray.origin.z / ray.direction.z;
			hit = new RaycastHit { point = ray.origin + ray.direction * along };
			return along >= 0 && along <= distance;
		}
	}

	public static class Input {
		public static Vector3 mousePosition;
		public static bool mouseButtonDown, mouseButton, mouseButtonUp;
		public static List<Touch> touches = new List<Touch>();
		public static int touchCount { get { return touches.Count; } }

		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButtonDown; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseButton; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseButtonUp; }
	}

	public static class Time { public static float deltaTime; }

	public static class Random {
		static System.Random generator = new System.Random();

		public static int Range(int min, int max) { return generator.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	public static class LayerMask {
		public static List<string> layers = new List<string> { "Default", "Destroyer" };

		public static int NameToLayer(string layerName) { return layers.IndexOf(layerName); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application {
		public static int loadedLevel;
		public static int levelToLoad = -1;
		public static bool quitAsked;

		public static void LoadLevel(int index) {
			Console.WriteLine("Application.LoadLevel(" + index + ")");
			levelToLoad = index;
		}

		public static void Quit() {
			Console.WriteLine("Application.Quit()");
			quitAsked = true;
		}
	}
}
