// Engine stand-in (not Unity): the frame loop. Host is the part the host program calls: register
// scene builders, run frames, set the input for the next frame, send application pause.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		// Registers a scene; its index is the order of registration, as in Unity's build settings.
		public static void RegisterScene(string argName, Action argBuild) {
			Runtime.sceneNames.Add(argName);
			Runtime.scenes[argName] = argBuild;
		}
		// Runs one frame of the given real length (game time is scaled by Time.timeScale).
		public static void RunFrame(float argSeconds) { Runtime.RunFrame(argSeconds); }
		// Touches and keys released, for the next frame only.
		public static void SetInput(Touch[] argTouches, params KeyCode[] argKeysUp) {
			Input.touches = argTouches ?? new Touch[0];
			Input.keysUp = new List<KeyCode>(argKeysUp);
		}
		public static void SendPause(bool argPaused) {
			foreach (MonoBehaviour mb in Runtime.Behaviours()) Runtime.Call(mb, "OnApplicationPause", argPaused);
		}
	}

	internal static class Runtime
	{
		internal class Invocation { internal MonoBehaviour owner; internal string method; internal float time; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static List<string> sceneNames = new List<string>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		internal static int building;
		static bool inFrame;
		static string pendingLevel;
		static float fixedTime;
		internal const float fixedStep = 0.02f;
		internal static int frameCount;

		// For the tests: forgets every object, pending call and the clock, as a new run of the game.
		internal static void Reset() {
			foreach (GameObject go in objects) go.destroyed = true;
			objects.Clear(); invokes.Clear(); coroutines.Clear(); destroyQueue.Clear();
			pendingLevel = null; fixedTime = 0;
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0; Time.timeScale = 1;
			Application.hasQuit = false;
			PlayerPrefs.Reload();
		}

		internal static IEnumerable<MonoBehaviour> Behaviours() {
			foreach (GameObject go in objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) yield return mb;
				}
			}
		}

		static MethodInfo FindMethod(Type argType, string argName) {
			string key = argType.FullName + ":" + argName;
			MethodInfo m;
			if (!methodCache.TryGetValue(key, out m)) {
				for (Type t = argType; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == argName).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				}
				methodCache[key] = m;
			}
			return m;
		}

		// Calls a method by name; an exception is logged and the frame goes on, as in Unity.
		internal static object Call(MonoBehaviour argTarget, string argMethod, object argValue) {
			MethodInfo m = FindMethod(argTarget.GetType(), argMethod);
			return m == null ? null : Invoke(argTarget, m, argValue);
		}
		static object Invoke(MonoBehaviour argTarget, MethodInfo argMethod, object argValue) {
			ParameterInfo[] ps = argMethod.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) {
				args[i] = i == 0 && argValue != null ? argValue : ps[i].HasDefaultValue ? ps[i].DefaultValue
					: ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
			}
			try {
				return argMethod.Invoke(argTarget, args);
			} catch (TargetInvocationException e) {
				Exception inner = e.InnerException;
				string where = (inner.StackTrace ?? "").Split('\n')[0].Trim();
				Debug.LogError(inner.GetType().Name + ": " + inner.Message + " " + where);
			} catch (ArgumentException) {
				Debug.LogError("Failed to call function " + argMethod.Name + " of class " + argTarget.GetType().Name + ": wrong argument " + argValue);
			}
			return null;
		}

		internal static bool Send(GameObject argTarget, string argMethod, object argValue) {
			if (!argTarget.activeInHierarchy) return false;
			bool answered = false;
			foreach (Component c in argTarget.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				MethodInfo m = mb == null ? null : FindMethod(mb.GetType(), argMethod);
				if (m != null) {
					answered = true;
					Invoke(mb, m, argValue);
				}
			}
			return answered;
		}
		internal static void Require(bool argAnswered, string argMethod, SendMessageOptions argOptions) {
			if (!argAnswered && argOptions == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + argMethod + " has no receiver!");
			}
		}

		// ---- lifecycle ----
		internal static void Added(Component argComponent) {
			MonoBehaviour mb = argComponent as MonoBehaviour;
			if (mb != null && building == 0 && mb.gameObject.activeInHierarchy) Wake(mb);
		}
		static void Wake(MonoBehaviour argMb) {
			if (!argMb.awoken) {
				argMb.awoken = true;
				Call(argMb, "Awake", null);
			}
			if (argMb.enabled && !argMb.destroyed && argMb.gameObject.activeInHierarchy) Call(argMb, "OnEnable", null);
		}
		internal static void Activate(GameObject argObject) {
			if (building > 0) return;
			foreach (Component c in argObject.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && argObject.activeInHierarchy) Wake(mb);
			}
			foreach (Transform child in argObject.transform.children.ToArray()) {
				if (child.gameObject.activeSelf) Activate(child.gameObject);
			}
		}
		internal static void Deactivate(GameObject argObject) {
			foreach (Component c in argObject.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken && mb.enabled) {
					Call(mb, "OnDisable", null);
					coroutines.RemoveAll(r => r.owner == mb);
				}
			}
			foreach (Transform child in argObject.transform.children.ToArray()) {
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
			}
		}

		// ---- copies ----
		internal static Object Instantiate(Object argOriginal, Vector3? argPosition, Quaternion? argRotation) {
			GameObject source = argOriginal as GameObject ?? ((Component)argOriginal).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			building++;
			GameObject copy;
			try {
				copy = CloneTree(source, map);
				foreach (KeyValuePair<Object, Object> pair in map) {
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				}
			} finally {
				building--;
			}
			copy.name = source.name + "(Clone)";
			copy.transform.position = argPosition ?? source.transform.position;
			copy.transform.rotation = argRotation ?? source.transform.rotation;
			if (copy.activeInHierarchy) Activate(copy);
			return map[argOriginal];
		}
		static GameObject CloneTree(GameObject argSource, Dictionary<Object, Object> argMap) {
			GameObject copy = new GameObject(argSource.name);
			copy.tag = argSource.tag;
			copy.activeSelfValue = argSource.activeSelfValue;
			argMap[argSource] = copy;
			argMap[argSource.transform] = copy.transform;
			copy.transform.localPosition = argSource.transform.localPosition;
			copy.transform.localRotation = argSource.transform.localRotation;
			copy.transform.localScale = argSource.transform.localScale;
			foreach (Component c in argSource.components) {
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)cc).enabledValue = b.enabledValue;
				copy.components.Add(cc);
				argMap[c] = cc;
			}
			foreach (Transform child in argSource.transform.children) {
				GameObject childCopy = CloneTree(child.gameObject, argMap);
				childCopy.transform.parentValue = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}
		// Copies what Unity would serialize: public fields and [SerializeField] ones.
		static void CopyFields(Object argFrom, Object argTo, Dictionary<Object, Object> argMap) {
			for (Type t = argFrom.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Public fields marked [System.NonSerialized] and public readonly fields are
					// copied too, unlike Unity, which does not serialize them.
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) {
						f.SetValue(argTo, CopyValue(f.GetValue(argFrom), argMap));
					}
				}
			}
		}
		static object CopyValue(object argValue, Dictionary<Object, Object> argMap) {
			Object o = argValue as Object;
			if (!ReferenceEquals(o, null)) {
				Object mapped;
				return argMap.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array a = argValue as Array;
			if (a != null) {
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), argMap), i);
				return copy;
			}
			IList list = argValue as IList;
			if (list != null && argValue.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(argValue.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, argMap));
				return copy;
			}
			// Any other reference, such as an instance of a plain [Serializable] class or a
			// dictionary, is shared between original and copy, unlike Unity, which gives the copy
			// its own instance of a serializable class and does not copy a dictionary.
			return argValue;
		}

		// ---- destruction ----
		internal static void Destroy(Object argObj, float argDelay) {
			if (ReferenceEquals(argObj, null)) return;
			destroyQueue.Add(new KeyValuePair<Object, float>(argObj, Time.time + argDelay));
		}
		static void DestroyNow(Object argObj) {
			if (argObj.destroyed) return;
			GameObject go = argObj as GameObject;
			if (go == null) {
				Component c = (Component)argObj;
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
				return;
			}
			if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
			go.transform.parentValue = null;
			DestroyTree(go, go.activeInHierarchy);
		}
		static void DestroyTree(GameObject argObject, bool argWasActive) {
			foreach (Transform child in argObject.transform.children.ToArray()) {
				DestroyTree(child.gameObject, argWasActive && child.gameObject.activeSelf);
			}
			foreach (Component c in argObject.components.ToArray()) DestroyComponent(c, argWasActive);
			argObject.destroyed = true;
			objects.Remove(argObject);
		}
		static void DestroyComponent(Component argComponent, bool argWasActive) {
			MonoBehaviour mb = argComponent as MonoBehaviour;
			if (mb != null && mb.awoken) {
				if (argWasActive && mb.enabled) Call(mb, "OnDisable", null);
				Call(mb, "OnDestroy", null);
			}
			coroutines.RemoveAll(r => r.owner == argComponent);
			invokes.RemoveAll(i => i.owner == argComponent);
			argComponent.destroyed = true;
		}

		// ---- scenes ----
		internal static void LoadLevel(string argName) {
			if (inFrame) { pendingLevel = argName; return; }
			if (!scenes.ContainsKey(argName)) { Debug.LogError("Level '" + argName + "' is not registered"); return; }
			foreach (GameObject go in objects.ToArray()) {
				if (go.transform.parentValue == null && !go.keepOnLoad) DestroyNow(go);
			}
			destroyQueue.RemoveAll(d => d.Key.destroyed);
			Application.loadedLevelName = argName;
			int before = objects.Count;
			building++;
			try { scenes[argName](); } finally { building--; }
			foreach (GameObject go in objects.ToArray().Skip(before)) {
				if (go.transform.parentValue == null && go.activeInHierarchy) Activate(go);
			}
			int index = sceneNames.IndexOf(argName);
			foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnLevelWasLoaded", index);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour argOwner, IEnumerator argRoutine) {
			// The coroutine starts even when the owner's object is inactive, unlike Unity, which
			// logs an error that the coroutine couldn't be started and does not run it.
			Coroutine c = new Coroutine { owner = argOwner, routine = argRoutine, startFrame = frameCount };
			coroutines.Add(c);
			Step(c);
			return c;
		}
		static void Step(Coroutine argCoroutine) {
			bool more;
			try {
				more = argCoroutine.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogError(e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n')[0].Trim());
				more = false;
			}
			if (!more) {
				argCoroutine.done = true;
				coroutines.Remove(argCoroutine);
				return;
			}
			argCoroutine.waitingFor = argCoroutine.routine.Current;
			WaitForSeconds w = argCoroutine.waitingFor as WaitForSeconds;
			if (w != null) argCoroutine.resumeTime = Time.time + w.seconds;
		}
		static bool Ready(Coroutine argCoroutine) {
			object w = argCoroutine.waitingFor;
			if (w is WaitForSeconds) return Time.time >= argCoroutine.resumeTime;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		// ---- the frame ----
		internal static void RunFrame(float argSeconds) {
			inFrame = true;
			frameCount++;
			Time.realtimeSinceStartup += argSeconds;
			Time.deltaTime = argSeconds * Time.timeScale;
			Time.time += Time.deltaTime;
			try {
				foreach (MonoBehaviour mb in Behaviours()) {
					if (!mb.started && mb.enabled) {
						mb.started = true;
						object r = Call(mb, "Start", null);
						if (r is IEnumerator) StartCoroutine(mb, (IEnumerator)r);
					}
				}
				float frameDelta = Time.deltaTime;
				fixedTime += frameDelta;
				// Every owed fixed step is run, however long the frame, unlike Unity, which caps
				// one frame's game time at the maximum allowed timestep (a third of a second by
				// default) and so limits the FixedUpdate calls per frame.
				while (fixedTime >= fixedStep - 1e-6f) {
					fixedTime -= fixedStep;
					Time.deltaTime = fixedStep;
					foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.enabled) Call(mb, "FixedUpdate", null);
					Physics.Step(fixedStep);
				}
				Time.deltaTime = frameDelta;
				foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.enabled) Call(mb, "Update", null);
				foreach (Coroutine c in coroutines.ToArray()) {
					if (c.startFrame != frameCount && coroutines.Contains(c) && Ready(c)) Step(c);
				}
				foreach (Invocation i in invokes.ToArray()) {
					if (Time.time >= i.time && invokes.Remove(i) && !i.owner.destroyed) Call(i.owner, i.method, null);
				}
				foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.enabled) Call(mb, "LateUpdate", null);
				foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray()) {
					if (Time.time >= d.Value) {
						destroyQueue.Remove(d);
						DestroyNow(d.Key);
					}
				}
			} finally {
				inFrame = false;
				Input.touches = new Touch[0];
				Input.keysUp.Clear();
			}
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}
		}
	}
}
