// Engine stand-in (not Unity): Object, GameObject, Component, Behaviour, MonoBehaviour and Transform,
// with Unity's rules for null checks on destroyed objects, activation, messages by name and copies.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4 }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type argType) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string argMenu) { } }

	public class Object
	{
		internal bool destroyed;
		internal string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object compares equal to null, as in Unity.
		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) {
			bool aNull = IsNull(a), bNull = IsNull(b);
			return (aNull || bNull) ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return this == (o as Object); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object argOriginal) { return Runtime.Instantiate(argOriginal, null, null); }
		public static Object Instantiate(Object argOriginal, Vector3 argPosition, Quaternion argRotation) {
			return Runtime.Instantiate(argOriginal, argPosition, argRotation);
		}
		public static void Destroy(Object argObj) { Runtime.Destroy(argObj, 0f); }
		public static void Destroy(Object argObj, float argDelay) { Runtime.Destroy(argObj, argDelay); }
		public static void DontDestroyOnLoad(Object argTarget) {
			GameObject go = argTarget as GameObject ?? (argTarget as Component).gameObject;
			go.transform.root.gameObject.keepOnLoad = true;
		}
		// Every live component of the type on active objects (the host uses it to read the screen).
		public static Object[] FindObjectsOfType(Type argType) {
			List<Object> found = new List<Object>();
			foreach (GameObject go in Runtime.objects.ToArray()) {
				if (go.activeInHierarchy) {
					// Only components are gathered, so FindObjectsOfType(typeof(GameObject)) gives
					// an empty array in this stub, unlike Unity, which returns the active
					// GameObjects.
					foreach (Component c in go.components) {
						if (argType.IsInstanceOfType(c)) found.Add(c);
					}
				}
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string argName) {
			objectName = argName;
			components.Add(new Transform { gameObject = this });
			Runtime.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool argValue) {
			if (activeSelfValue == argValue) return;
			bool wasActive = activeInHierarchy;
			activeSelfValue = argValue;
			if (!wasActive && activeInHierarchy) Runtime.Activate(this);
			else if (wasActive && !activeInHierarchy) Runtime.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type argType) {
			// No components are added for RequireComponent attributes on the type here, unlike
			// Unity, which adds each required component before the new one.
			Component c = (Component)Activator.CreateInstance(argType, true);
			c.gameObject = this;
			components.Add(c);
			Runtime.Added(c);
			return c;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type argType) {
			foreach (Component c in components) {
				if (argType.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public void SendMessage(string argMethod) { SendMessage(argMethod, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string argMethod, object argValue) { SendMessage(argMethod, argValue, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string argMethod, SendMessageOptions argOptions) { SendMessage(argMethod, null, argOptions); }
		public void SendMessage(string argMethod, object argValue, SendMessageOptions argOptions) {
			Runtime.Require(Runtime.Send(this, argMethod, argValue), argMethod, argOptions);
		}
		public void SendMessageUpwards(string argMethod, object argValue) { SendMessageUpwards(argMethod, argValue, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string argMethod, object argValue, SendMessageOptions argOptions) {
			bool answered = false;
			for (Transform t = transform; t != null; t = t.parent) {
				answered |= Runtime.Send(t.gameObject, argMethod, argValue);
			}
			Runtime.Require(answered, argMethod, argOptions);
		}
		public void BroadcastMessage(string argMethod, SendMessageOptions argOptions) { BroadcastMessage(argMethod, null, argOptions); }
		public void BroadcastMessage(string argMethod, object argValue, SendMessageOptions argOptions) {
			Runtime.Require(Broadcast(transform, argMethod, argValue), argMethod, argOptions);
		}
		private static bool Broadcast(Transform argFrom, string argMethod, object argValue) {
			bool answered = Runtime.Send(argFrom.gameObject, argMethod, argValue);
			foreach (Transform child in argFrom.children.ToArray()) {
				answered |= Broadcast(child, argMethod, argValue);
			}
			return answered;
		}

		// A cube of side 1 with a box collider and a renderer that has a material of its own.
		public static GameObject CreatePrimitive(PrimitiveType argType) {
			// The type given only names the object: every primitive gets a BoxCollider and a
			// MeshRenderer and no MeshFilter, unlike Unity, which gives a sphere a SphereCollider,
			// a capsule a CapsuleCollider and a plane a MeshCollider, each with its own mesh.
			GameObject go = new GameObject(argType.ToString());
			go.AddComponent<BoxCollider>();
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material("Default-Diffuse");
			return go;
		}
		public static GameObject Find(string argName) {
			foreach (GameObject go in Runtime.objects) {
				// The whole name is compared, so a path such as "Parent/Child" finds nothing in
				// this stub, unlike Unity, which follows such paths down the hierarchy.
				if (go.name == argName && go.activeInHierarchy) return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Camera camera { get { return gameObject.camera; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type argType) { return gameObject.GetComponent(argType); }
		public void SendMessage(string argMethod) { gameObject.SendMessage(argMethod); }
		public void SendMessage(string argMethod, object argValue) { gameObject.SendMessage(argMethod, argValue); }
		public void SendMessage(string argMethod, object argValue, SendMessageOptions argOptions) { gameObject.SendMessage(argMethod, argValue, argOptions); }
		public void SendMessageUpwards(string argMethod, object argValue) { gameObject.SendMessageUpwards(argMethod, argValue); }
		public void SendMessageUpwards(string argMethod, object argValue, SendMessageOptions argOptions) { gameObject.SendMessageUpwards(argMethod, argValue, argOptions); }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		public bool enabled {
			get { return enabledValue; }
			set {
				if (enabledValue == value) return;
				enabledValue = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && gameObject.activeInHierarchy) {
					Runtime.Call(mb, value ? "OnEnable" : "OnDisable", null);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator argRoutine) { return Runtime.StartCoroutine(this, argRoutine); }
		public void Invoke(string argMethod, float argDelay) { Runtime.invokes.Add(new Runtime.Invocation { owner = this, method = argMethod, time = Time.time + argDelay }); }
		public bool IsInvoking() { return Runtime.invokes.Exists(i => i.owner == this); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float argSeconds) { seconds = argSeconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitingFor;
		internal float resumeTime;
		internal int startFrame;
		internal bool done;
	}

	/// <summary>
	/// Position, rotation and scale, local to the parent; world values are derived from the chain
	/// of parents. Setting the parent keeps the world position, rotation and scale.
	/// </summary>
	public sealed class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentValue; }
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool wasActive = gameObject.activeInHierarchy;
				if (parentValue != null) parentValue.children.Remove(this);
				parentValue = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
				if (wasActive && !gameObject.activeInHierarchy) Runtime.Deactivate(gameObject);
				else if (!wasActive && gameObject.activeInHierarchy) Runtime.Activate(gameObject);
			}
		}
		public Transform root { get { return parentValue == null ? this : parentValue.root; } }
		public Vector3 lossyScale { get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); } }
		public Vector3 position {
			get { return parentValue == null ? localPosition : parentValue.rotation * Vector3.Scale(parentValue.lossyScale, localPosition) + parentValue.position; }
			set {
				if (parentValue == null) { localPosition = value; return; }
				Vector3 v = Quaternion.Inverse(parentValue.rotation) * (value - parentValue.position), s = parentValue.lossyScale;
				localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
			}
		}
		public Quaternion rotation {
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public int childCount { get { return children.Count; } }

		public void Rotate(Vector3 argEulers) { localRotation = localRotation * Quaternion.Euler(argEulers); }
		public void LookAt(Vector3 argTarget) { rotation = Quaternion.LookRotation(argTarget - position, Vector3.up); }
		public Transform FindChild(string argName) { return children.Find(c => c.name == argName); }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
