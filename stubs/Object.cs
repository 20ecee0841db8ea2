// Stand-in of the Unity engine (see README.md): objects, components, transforms and their life cycle.
// It runs the game's scripts as the Unity player does and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Models Unity's object model in memory, with no rendering. Each GameObject owns its component
	/// list, with the Transform attached first, and registers itself with Engine. Adding
	/// components, enabling, activating or reparenting calls Engine.Refresh. While components are
	/// added in a batch, Refresh is held back by raising Engine.deferDepth. Destroy only queues the
	/// object with a due time in Engine.pendingDestroy. After destruction the overloaded == and
	/// bool conversion treat the object as null. Transform works out world position, rotation and
	/// scale on each read by walking its parent chain.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	/// <summary>
	/// This stub has only Self, unlike Unity, which also has World.
	/// </summary>
	public enum Space { Self }

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	/// <summary>
	/// In this stub HeaderAttribute and RangeAttribute drop their arguments and derive straight
	/// from Attribute. Unity derives both from PropertyAttribute, and its RangeAttribute keeps min
	/// and max as fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	public class Object
	{
		static int nextId;
		internal bool destroyed;
		internal int id = ++nextId;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// A plain asset (mesh, material, clip) is copied field by field; GameObject and Component copy a hierarchy.
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.id = ++nextId;
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			if (original is GameObject g) return Engine.Clone(g, null, null, null);
			if (original is Component c) return Engine.CloneComponent(c, null, null, null);
			Object copy = original.CloneAsset();
			copy.name = original.name + "(Clone)";
			return copy;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (original is GameObject g) return Engine.Clone(g, null, position, rotation);
			if (original is Component c) return Engine.CloneComponent(c, null, position, rotation);
			return Instantiate(original);
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.dontDestroy = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			if (type == typeof(GameObject)) return Engine.objects.Where(g => g.activeInHierarchy).ToArray();
			return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformField;
		internal bool activeSelfField = true;
		internal bool dontDestroy;
		internal int sceneHandle;
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			sceneHandle = SceneManagement.SceneManager.creatingHandle;
			Engine.objects.Add(this);
			transformField = new Transform();
			Attach(transformField);
			Engine.deferDepth++;
			foreach (Type t in types) AddComponent(t);
			Engine.deferDepth--;
			Engine.Refresh(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return transformField; } }
		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelfField && (transformField.parentField == null || transformField.parentField.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			activeSelfField = value;
			Engine.Refresh(this);
		}
		public bool CompareTag(string tag) { return this.tag == tag; }

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transformField;
			if (typeof(RectTransform).IsAssignableFrom(type) || type.Namespace == "UnityEngine.UI" || type == typeof(Canvas))
				MakeRectTransform();
			if (type == typeof(RectTransform)) return transformField;
			Engine.deferDepth++;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.deferDepth--;
			Engine.Refresh(this);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		void MakeRectTransform()
		{
			if (transformField is RectTransform) return;
			RectTransform r = new RectTransform();
			Transform old = transformField;
			r.go = this;
			r.localPositionField = old.localPositionField;
			r.localRotationField = old.localRotationField;
			r.localScaleField = old.localScaleField;
			r.parentField = old.parentField;
			r.children.AddRange(old.children);
			foreach (Transform child in old.children) child.parentField = r;
			if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = r;
			components[components.IndexOf(old)] = r;
			transformField = r;
			old.destroyed = true;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			found.AddRange(g.GetComponents<T>());
			foreach (Transform child in g.transform.children.ToArray()) Collect(child.gameObject, includeInactive, found);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parentField)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && t.gameObject.activeInHierarchy) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m && !c.destroyed) received |= Engine.Call(m, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options argument is ignored here, and every object is sent DontRequireReceiver.
			// So no error is logged when nothing in the hierarchy receives the message, unlike
			// Unity with RequireReceiver.
			foreach (GameObject g in GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray())
				if (g == this || g.activeInHierarchy) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject g in Engine.objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					string path = name.TrimStart('/');
					string first = path.Split('/')[0];
					if (g.transform.parentField == null && g.name == first)
					{
						Transform t = g.transform.Find(path.Substring(first.Length).TrimStart('/'));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				}
				else if (g.name == name) return g;
			}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, enabledActive, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transformField; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string tag) { return go.tag == tag; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, parameter, options); }
		internal virtual bool IsEnabled { get { return true; } }
	}

	public class Behaviour : Component
	{
		bool enabledField = true;
		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if (go != null) Engine.Refresh(go);
			}
		}
		internal override bool IsEnabled { get { return enabledField; } }
		public bool isActiveAndEnabled { get { return enabledField && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			ParameterInfo[] ps = m == null ? null : m.GetParameters();
			if (m == null || ps.Length > 1 || (ps.Length == 1 && (value == null || !ps[0].ParameterType.IsInstanceOfType(value))) || (ps.Length == 0 && value != null))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no method of that name takes " + (value == null ? "no argument" : value.GetType().Name));
				return null;
			}
			return StartCoroutine((IEnumerator)m.Invoke(this, ps.Length == 0 ? null : new[] { value }));
		}
		public void StopCoroutine(Coroutine routine) { Engine.coroutines.RemoveAll(c => c == routine); }
		public void StopAllCoroutines() { Engine.coroutines.RemoveAll(c => c.owner == (object)this); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 localPositionField = Vector3.zero;
		internal Quaternion localRotationField = Quaternion.identity;
		internal Vector3 localScaleField = Vector3.one;
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get { return parentField; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentField != null) parentField.children.Remove(this);
			else if (p != null) gameObject.dontDestroy = false;
			// A child taken out of its hierarchy stays in the scene of its former root, as in Unity.
			if (p == null && parentField != null) { gameObject.sceneHandle = root.gameObject.sceneHandle; gameObject.dontDestroy = root.gameObject.dontDestroy; }
			parentField = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScaleField = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.Refresh(gameObject);
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Transform root { get { Transform t = this; while (t.parentField != null) t = t.parentField; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		public void SetSiblingIndex(int index)
		{
			if (parentField == null) return;
			List<Transform> list = parentField.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPositionField, localRotationField, localScaleField);
				return parentField == null ? local : parentField.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
		public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
		public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }
		public Vector3 position
		{
			get { return parentField == null ? localPositionField : parentField.localToWorldMatrix.MultiplyPoint3x4(localPositionField); }
			set { localPositionField = parentField == null ? value : parentField.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation
		{
			get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
			set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); } }
		public Vector3 eulerAngles
		{
			get { return parentField == null ? localEulerAngles : rotation.eulerAngles; }
			set { if (parentField == null) localEulerAngles = value; else rotation = Quaternion.Euler(value); }
		}
		// The angles last set are read back as they were set (within 0..360) while the rotation is
		// still the one they made, as Unity keeps them.
		Vector3 eulerHint;
		Quaternion eulerHintRotation;
		public Vector3 localEulerAngles
		{
			get
			{
				Quaternion q = localRotationField, h = eulerHintRotation;
				return q.x == h.x && q.y == h.y && q.z == h.z && q.w == h.w ? eulerHint : q.eulerAngles;
			}
			set
			{
				localRotationField = eulerHintRotation = Quaternion.Euler(value);
				eulerHint = new Vector3(Mathf.Repeat(value.x, 360f), Mathf.Repeat(value.y, 360f), Mathf.Repeat(value.z, 360f));
			}
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotationField = Quaternion.Normalize(localRotationField * q);
			else rotation = Quaternion.Normalize(q * rotation);
		}
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) localRotationField = Quaternion.Normalize(localRotationField * Quaternion.AngleAxis(angle, axis));
			else rotation = Quaternion.Normalize(Quaternion.AngleAxis(angle, axis) * rotation);
		}
		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}
		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// In this stub the value is simply the x and y of localPosition, and the anchors,
		/// sizeDelta and pivot play no part. Unity measures anchoredPosition from the anchor
		/// reference point, so the two agree only when that point sits at the parent's origin.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPositionField.x, localPositionField.y); }
			set { localPositionField = new Vector3(value.x, value.y, localPositionField.z); }
		}
		public Vector3 anchoredPosition3D { get { return localPositionField; } set { localPositionField = value; } }
	}
}
