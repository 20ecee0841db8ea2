// Stand-in of the Unity engine (see README.md): the player loop, time, coroutines and the host calls
// (Engine.Reset, Engine.Frame, Engine.Run) that play the Unity player's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		internal static bool inFixedStep;
		internal static float deltaTimeField, fixedAccumulator;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : deltaTimeField; } }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// Inside FixedUpdate this stub still returns the frame's time, while Unity returns
		/// Time.fixedTime there, so times read in fixed steps can differ from the player.
		/// </summary>
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static int frameCount { get; internal set; }

		internal static void ResetState()
		{
			inFixedStep = false;
			deltaTimeField = fixedAccumulator = unscaledDeltaTime = time = unscaledTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal object waitingFor;
		internal int yieldFrame;
		internal float resumeAt;

		// Runs the routine to its next yield; true once it has ended.
		internal bool Step()
		{
			try
			{
				if (!routine.MoveNext()) return done = true;
			}
			catch (Exception e)
			{
				Engine.LogException(e);
				return done = true;
			}
			waitingFor = routine.Current;
			yieldFrame = Time.frameCount;
			if (waitingFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
			else if (waitingFor is IEnumerator nested) waitingFor = Engine.StartCoroutine(owner, nested);
			return false;
		}

		internal bool Ready(Type pass)
		{
			switch (waitingFor)
			{
				case WaitForEndOfFrame _: return pass == typeof(WaitForEndOfFrame);
				case WaitForFixedUpdate _: return pass == typeof(WaitForFixedUpdate);
				default:
					if (pass != null) return false;
					switch (waitingFor)
					{
						case WaitForSeconds _: return Time.frameCount > yieldFrame && Time.time >= resumeAt;
						case Coroutine c: return c.done;
						case AsyncOperation op: return op.isDone;
						default: return Time.frameCount > yieldFrame;
					}
			}
		}
	}

	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static int deferDepth;
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		/// <summary>A new start of the player: every object is destroyed and the host's scenes and resources are forgotten.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) if (g.transform.parentField == null) DestroyNow(g);
			objects.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			deferDepth = 0;
			Time.ResetState();
			Input.ResetState();
			Screen.ResetState();
			Shader.ResetState();
			Resources.ResetState();
			PlayerPrefs.ResetState();
			Application.ResetState();
			Debug.ResetState();
			AudioSource.ResetState();
			Physics2D.ResetState();
			SceneManager.ResetState();
		}

		/// <summary>One frame in Unity's order.</summary>
		public static void Frame(float dt = 1f / 60)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.unscaledTime += dt;
			Time.deltaTimeField = dt * Time.timeScale;
			Time.time += Time.deltaTimeField;
			Input.BeginFrame();
			StartPass();
			Time.fixedAccumulator += Time.deltaTimeField;
			// This loop runs as many fixed steps as the accumulated time allows, with no cap like
			// Unity's Time.maximumDeltaTime; Frame(1f) at the default 0.02 runs fifty FixedUpdate
			// calls.
			while (Time.timeScale > 0f && Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				Time.fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					Broadcast("FixedUpdate");
					Physics2D.Step(Time.fixedDeltaTime);
					ResumeCoroutines(typeof(WaitForFixedUpdate));
				}
				finally { Time.inFixedStep = false; }
			}
			StartPass();
			Broadcast("Update");
			ResumeCoroutines(null);
			Broadcast("LateUpdate");
			GUI.labels.Clear();
			// OnGUI is called once per frame here, while Unity calls it once for each GUI event,
			// at least a layout and a repaint pass.
			Broadcast("OnGUI");
			SceneManager.AdvanceLoads();
			ResumeCoroutines(typeof(WaitForEndOfFrame));
			foreach (KeyValuePair<Object, float> p in pendingDestroy.ToArray())
				if (p.Value <= Time.time) { pendingDestroy.Remove(p); DestroyNow(p.Key); }
			SceneManager.FinishLoads();
			AudioSource.Tick(dt);
		}

		/// <summary>Frames until that much unscaled time has passed.</summary>
		public static void Run(float seconds, float dt = 1f / 60)
		{
			for (float t = 0f; t < seconds - 1e-5f; t += dt) Frame(dt);
		}

		static IEnumerable<Component> Live()
		{
			return objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray());
		}

		static void StartPass()
		{
			foreach (Component c in Live())
				if (c is MonoBehaviour && c.enabledActive && !c.started && !c.destroyed)
				{
					c.started = true;
					Call(c, "Start");
				}
		}

		static void Broadcast(string method)
		{
			foreach (Component c in Live())
				if (c is MonoBehaviour && c.enabledActive && c.started && !c.destroyed) Call(c, method);
		}

		static void ResumeCoroutines(Type pass)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (coroutines.Contains(co) && co.Ready(pass) && co.Step()) coroutines.Remove(co);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			if (co.Step()) coroutines.Remove(co);
			return co;
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters = -1)
		{
			string key = type.FullName + ":" + name + ":" + parameters;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				MethodInfo[] all = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				found = all.FirstOrDefault(m => m.GetParameters().Length == parameters) ?? all.FirstOrDefault();
			}
			return methods[key] = found;
		}

		// Calls a message on a script by name; false when it has no such method.
		internal static bool Call(Component c, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo m = FindMethod(c.GetType(), name, hasArg && arg != null ? 1 : 0);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				if (arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))
				{
					Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": the argument is a " + arg.GetType().Name);
					return true;
				}
				args = new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			}
			try
			{
				object r = m.Invoke(c, args);
				if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}

		internal static void LogException(Exception e) { Debug.LogError(e.ToString()); }

		// Life cycle: Awake when first active, OnEnable/OnDisable on each change, coroutines end with the object.
		internal static void Refresh(GameObject g)
		{
			if (deferDepth > 0 || g.destroyed) return;
			foreach (Component c in g.components.ToArray())
			{
				if (c.destroyed || c.go != g) continue;
				if (g.activeInHierarchy && !c.awoken)
				{
					c.awoken = true;
					if (c is MonoBehaviour) Call(c, "Awake");
				}
				bool on = g.activeInHierarchy && c.IsEnabled && !c.destroyed;
				if (on && !c.enabledActive)
				{
					c.enabledActive = true;
					if (c is MonoBehaviour) Call(c, "OnEnable");
				}
				else if (!on && c.enabledActive)
				{
					c.enabledActive = false;
					if (c is MonoBehaviour) Call(c, "OnDisable");
				}
				if (!g.activeInHierarchy) coroutines.RemoveAll(co => co.owner == (object)c);
			}
			foreach (Transform child in g.transform.children.ToArray()) Refresh(child.gameObject);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject g)
			{
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToArray()) DestroyComponent(c);
				g.destroyed = true;
				if (g.transform.parentField != null) g.transform.parentField.children.Remove(g.transform);
				objects.Remove(g);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
				DestroyComponent(c);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.enabledActive && c is MonoBehaviour) Call(c, "OnDisable");
			c.enabledActive = false;
			if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
			coroutines.RemoveAll(co => co.owner == (object)c);
			c.destroyed = true;
		}

		// Instantiate: the whole hierarchy with every component's fields, inner references pointing inside the copy.
		internal static GameObject Clone(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			deferDepth++;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(original, map);
			foreach (KeyValuePair<object, object> pair in map.ToArray())
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			copy.name = original.name + "(Clone)";
			if (parent != null) copy.transform.SetParent(parent, false);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			deferDepth--;
			Refresh(copy);
			return copy;
		}

		internal static Component CloneComponent(Component original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			GameObject copy = Clone(original.gameObject, parent, position, rotation);
			return copy.components[original.gameObject.components.IndexOf(original)];
		}

		static GameObject CopyTree(GameObject o, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(o.name);
			g.tag = o.tag;
			g.layer = o.layer;
			g.isStatic = o.isStatic;
			g.activeSelfField = o.activeSelfField;
			if (o.transform is RectTransform) g.AddComponent(typeof(RectTransform));
			map[o] = g;
			map[o.transform] = g.transform;
			foreach (Component c in o.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in o.transform.children)
			{
				GameObject cg = CopyTree(child.gameObject, map);
				cg.transform.parentField = g.transform;
				g.transform.children.Add(cg.transform);
			}
			return g;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					// A public readonly field passes this test and is copied, while Unity's
					// serialization skips readonly fields, so a clone here can carry values that
					// Unity would leave at their initial values.
					bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false);
					if (!engineType && t.Assembly != typeof(Object).Assembly && !serialized) continue;
					if (f.Name == "children" || f.Name == "parentField") continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v is Delegate || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (map.TryGetValue(v, out object mapped)) return mapped;
			if (v is Object) return v;
			if (v is Array a)
			{
				Array copy = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			if (v.GetType().IsValueType || !v.GetType().IsSerializable) return v;
			object clone = Activator.CreateInstance(v.GetType(), true);
			// Recording the clone keeps a plain serializable object that two fields share shared
			// in the copy too; Unity's serialization without SerializeReference gives each field
			// its own copy.
			map[v] = clone;
			CopyFields(v, clone, map);
			return clone;
		}
	}
}
