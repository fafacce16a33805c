// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms and behaviours.
// Written from the game's calls; only the members the game uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int instanceId = ++nextId;
		string objectName = "";
		internal bool destroyed;

		public string name { get { return objectName; } set { objectName = value; } }


		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }
		public override int GetHashCode() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				Engine.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			// Unity logs a warning and does nothing when given an object that is not a root, while
			// this version marks the root of its hierarchy as kept, so the whole hierarchy
			// survives a load.
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = Engine.FindObjects(type).ToList();
			Array typed = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				typed.SetValue(found[i], i);
			return (Object[])typed;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		string objectTag = "Untagged";
		int objectLayer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.buildingAsset;
			Transform t = new Transform();
			t.owner = this;
			components.Add(t);
			Engine.Register(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type type in components)
				AddComponent(type);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted here; Unity throws when the tag is not defined in the project's
		/// tag list.
		/// </summary>
		public string tag { get { return objectTag; } set { objectTag = value; } }
		/// <summary>
		/// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for other
		/// values.
		/// </summary>
		public int layer { get { return objectLayer; } set { objectLayer = value; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy
		{
			get { return selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == selfActive)
				return;
			bool wasActive = activeInHierarchy;
			selfActive = value;
			if (!wasActive && activeInHierarchy)
				Engine.Activated(this);
			else if (wasActive && !activeInHierarchy)
				Engine.Deactivated(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (needed != null && GetComponent(needed) == null)
						AddComponent(needed);
			Component c = (Component)Activator.CreateInstance(type);
			c.owner = this;
			components.Add(c);
			Engine.ApplySerializerDefaults(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, found, includeInactive);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.children.ToArray())
				Collect(child.gameObject, found, includeInactive);
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[0])
					continue;
				if (parts.Length == 1)
					return go;
				Transform t = go.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}
		/// <summary>
		/// A tag that matches nothing gives null in this version, while Unity throws if the tag is
		/// not defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.tag == tag);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public new string name { get { return owner.name; } set { owner.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Renderer renderer { get { return owner.renderer; } }
		public AudioSource audio { get { return owner.audio; } }
		public Camera camera { get { return owner.camera; } }
		public Collider collider { get { return owner.collider; } }
		public GUITexture guiTexture { get { return owner.guiTexture; } }
		public GUIText guiText { get { return owner.guiText; } }
	}

	public class Behaviour : Component
	{
		bool behaviourEnabled = true;

		public bool enabled
		{
			get { return behaviourEnabled; }
			set
			{
				if (value == behaviourEnabled)
					return;
				behaviourEnabled = value;
				if (owner != null && !owner.isAsset && owner.activeInHierarchy && awoken)
					Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}

		internal bool awoken;
		internal bool started;
	}

	public class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal object waitingOn;
		internal float resumeAt;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName)
		{
			// A name that matches no method leaves m null, so Invoke throws a
			// NullReferenceException, while Unity logs that the coroutine couldn't be started and
			// goes on.
			System.Reflection.MethodInfo m = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 localPos = Vector3.zero;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (!wasActive && gameObject.activeInHierarchy)
				Engine.Activated(gameObject);
			else if (wasActive && !gameObject.activeInHierarchy)
				Engine.Deactivated(gameObject);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				current = current.children.FirstOrDefault(c => c.gameObject.name == part);
				if (current == null)
					return null;
			}
			return current;
		}
		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// Scale, rotation and position are applied as three separate steps, so skew from a
		/// non-uniformly scaled, rotated parent is lost, unlike Unity, which applies the full
		/// local-to-world matrix.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Rotate(Vector3 eulerAngles) { localRot = localRot * Quaternion.Euler(eulerAngles); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			if (worldPosition != position)
				rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
	}
}
