// Stand-in for the Unity engine (UnityEngine): the engine's own loop, which a host program drives.
// It keeps the scene's objects, sends the script messages (Awake, Start, FixedUpdate, Update, LateUpdate, OnGUI, ...),
// runs coroutines, copies objects for Instantiate, destroys objects and changes scenes.
// The host registers scenes and prefabs (built in code) and calls Frame() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Game time of one frame, in seconds.</summary>
		public static float FrameTime = 1f / 30f;
		/// <summary>Where Debug lines, OpenURL and Quit are reported.</summary>
		public static Action<string> Output = Console.WriteLine;
		/// <summary>The project's script execution order: scripts with a lower number run first (default 0).</summary>
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		internal static bool buildingAsset;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static int deferDepth;
		static int pendingLevel = -1;
		static float fixedAccumulator;

		public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static void AddPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; }
		/// <summary>Names a user layer (8 to 31), as the project's tag and layer settings do.</summary>
		public static void NameLayer(int layer, string name) { LayerMask.names[layer] = name; }
		public static IEnumerable<GameObject> Objects { get { return SceneObjects(); } }

		/// <summary>Forgets every object, scene, prefab, coroutine and stored value (for a fresh start).</summary>
		public static void Reset()
		{
			objects.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			prefabBuilders.Clear();
			prefabs.Clear();
			pendingAwake.Clear();
			deferDepth = 0;
			pendingLevel = -1;
			fixedAccumulator = 0f;
			Time.Reset();
			Input.Reset();
			Application.loadedLevel = -1;
			Application.loadedLevelName = "";
			PlayerPrefs.Reload();
			Resources.Clear();
		}

		internal static void Register(GameObject go)
		{
			if (!go.isAsset)
				objects.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return objects.Where(go => !go.destroyed).ToList();
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		internal static GameObject Prefab(string path)
		{
			GameObject prefab;
			if (prefabs.TryGetValue(path, out prefab))
				return prefab;
			Func<GameObject> build;
			if (!prefabBuilders.TryGetValue(path, out build))
				return null;
			bool was = buildingAsset;
			buildingAsset = true;
			try { prefab = build(); }
			finally { buildingAsset = was; }
			prefabs[path] = prefab;
			return prefab;
		}

		// ---- script messages ----

		static MethodInfo FindMessage(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (messages.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && !IsEngineType(t); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				if (found != null)
					break;
			}
			messages[key] = found;
			return found;
		}

		internal static void Send(Component c, string name, object arg = null)
		{
			MethodInfo m = FindMessage(c.GetType(), name);
			if (m == null || c.destroyed)
				return;
			try
			{
				object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (result is IEnumerator && c is MonoBehaviour)
					StartCoroutine((MonoBehaviour)c, (IEnumerator)result, name);
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException);
			}
		}

		/// <summary>Prints an exception thrown by a script as the engine's console would, and goes on.</summary>
		public static void ReportException(Exception e)
		{
			string where = e.StackTrace == null ? "" : e.StackTrace.Split('\n').FirstOrDefault() ?? "";
			Output(e.GetType().Name + ": " + e.Message + " " + where.Trim());
		}

		/// <summary>Sends a message to every enabled script of a game object (like GameObject.SendMessage).</summary>
		public static void SendToObject(GameObject go, string name, object arg = null)
		{
			// Only enabled, awoken scripts get the message here, and a missing receiver goes
			// unreported, unlike Unity's SendMessage, which also reaches disabled scripts and by
			// default logs an error when no method is found.
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
				if (mb.enabled && mb.awoken)
					Send(mb, name, arg);
		}

		static void Awaken(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed)
				return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
				Send(mb, "OnEnable");
		}

		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.gameObject.isAsset)
				return;
			if (deferDepth > 0)
				pendingAwake.Add(mb);
			else if (c.gameObject.activeInHierarchy)
				Awaken(mb);
		}

		internal static void Activated(GameObject go)
		{
			if (go.isAsset || deferDepth > 0)
				return;
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
				if (!mb.awoken)
					Awaken(mb);
				else if (mb.enabled)
					Send(mb, "OnEnable");
		}

		internal static void Deactivated(GameObject go)
		{
			if (go.isAsset)
				return;
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (mb.awoken && mb.enabled)
					Send(mb, "OnDisable");
				StopCoroutines(mb, null);
			}
		}

		/// <summary>Holds back Awake while a scene or a copy is put together, as Unity does while it loads.</summary>
		public static void BeginBuild() { deferDepth++; }
		public static void EndBuild()
		{
			if (--deferDepth > 0)
				return;
			List<MonoBehaviour> batch = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (MonoBehaviour mb in batch)
				if (!mb.destroyed && mb.gameObject.activeInHierarchy)
					Awaken(mb);
		}

		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && ((MonoBehaviour)c).awoken && !c.destroyed)
							list.Add((MonoBehaviour)c);
			int order;
			return list.OrderBy(mb => ExecutionOrder.TryGetValue(mb.GetType(), out order) ? order : 0).ToList();
		}

		static void CallStarts()
		{
			foreach (MonoBehaviour mb in Running())
				if (!mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
				{
					mb.started = true;
					Send(mb, "Start");
				}
		}

		static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in Running())
				if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
					Send(mb, name);
		}

		// ---- the frame ----

		/// <summary>Runs one frame of FrameTime seconds.</summary>
		public static void Frame()
		{
			// Every frame lasts exactly FrameTime of game time, unlike Unity, where the step
			// follows the real time that has passed.
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			CallStarts();
			fixedAccumulator += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			// Fixed steps are not capped, so a long FrameTime runs as many as fit, where Unity
			// limits them by its maximum allowed timestep.
			while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				CallStarts();
			}
			Time.deltaTime = frameDelta;
			CallStarts();
			CallAll("Update");
			RunCoroutines(false);
			CallAll("LateUpdate");
			// OnGUI runs once per frame with a single Repaint event, unlike Unity, which also
			// sends Layout and input events, so OnGUI code that reacts to mouse or key events
			// never sees them here.
			Event.current = new Event { type = EventType.Repaint };
			CallAll("OnGUI");
			RunCoroutines(true);
			ProcessDestroys();
			Input.EndFrame();
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				LoadNow(level);
			}
		}

		// ---- scenes ----

		internal static void RequestLevel(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0)
				Output("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			else
				pendingLevel = index;
		}

		internal static void RequestLevel(int index)
		{
			if (index < 0 || index >= scenes.Count)
				Output("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
			else
				pendingLevel = index;
		}

		/// <summary>Unloads the current scene (but for objects kept on load) and builds scene number index.</summary>
		public static void LoadNow(int index)
		{
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go.keepOnLoad)
					DestroyNow(go);
			destroyQueue.RemoveAll(d => d.Key.destroyed);
			Application.loadedLevel = index;
			Application.loadedLevelName = scenes[index].Key;
			Time.LevelLoaded();
			Output("[scene] " + scenes[index].Key);
			BeginBuild();
			try { scenes[index].Value(); }
			finally { EndBuild(); }
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine(owner, routine, methodName);
			Step(co);
			if (!co.done)
				coroutines.Add(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && (methodName == null || c.methodName == methodName)).ToList())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		static void Step(Coroutine co)
		{
			co.waitingOn = null;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					ReportException(e);
					co.stack.Clear();
					break;
				}
				if (!moved)
				{
					co.stack.Pop();
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator)
				{
					co.stack.Push((IEnumerator)yielded);
					continue;
				}
				co.waitingOn = yielded;
				if (yielded is WaitForSeconds)
					co.resumeAt = Time.time + ((WaitForSeconds)yielded).seconds;
				return;
			}
			co.done = true;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitingOn;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= co.resumeAt;
			if (w is WWW)
				return ((WWW)w).isDone;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			if (w is Coroutine)
				return ((Coroutine)w).done;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done)
					continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				if (Ready(co, endOfFrame))
					Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToList())
				if (d.Value <= Time.time)
				{
					destroyQueue.Remove(d);
					if (!d.Key.destroyed)
						DestroyNow(d.Key);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component part in go.components.ToArray().Reverse())
					if (!(part is Transform))
						DestroyNow(part);
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				go.transform.destroyed = true;
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (c != null && !(c is Transform))
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken && !c.gameObject.isAsset)
				{
					if (mb.enabled && c.gameObject.activeInHierarchy)
						Send(mb, "OnDisable");
					Send(mb, "OnDestroy");
					StopCoroutines(mb, null);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				Physics.Forget(c);
			}
			else
				obj.destroyed = true;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType());
				// Copies every field except readonly ones, serialized or not, unlike Unity, whose
				// Instantiate carries over only serialized data.
				CopyFields(original, copy, new Dictionary<object, object>(), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			bool wasAsset = buildingAsset;
			buildingAsset = false;
			BeginBuild();
			try
			{
				GameObject root = CopyTree(source, map);
				foreach (KeyValuePair<object, object> pair in map.ToList())
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map, false);
				root.name = source.name + "(Clone)";
				root.transform.localPos = position ?? source.transform.position;
				root.transform.localRot = rotation ?? source.transform.rotation;
				root.transform.localScl = source.transform.localScale;
			}
			finally
			{
				buildingAsset = wasAsset;
				EndBuild();
			}
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.selfActive = source.selfActive;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPos = source.transform.localPos;
			copy.transform.localRot = source.transform.localRot;
			copy.transform.localScl = source.transform.localScl;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType());
				cc.owner = copy;
				cc.name = c.name;
				copy.components.Add(cc);
				map[c] = cc;
				Added(cc);
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		static bool IsEngineType(Type t) { return t.Namespace == "UnityEngine"; }

		static IEnumerable<FieldInfo> InstanceFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			if (IsEngineType(f.DeclaringType))
				return f.DeclaringType != typeof(Behaviour) || f.Name == "behaviourEnabled";
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (IsEngineType(t) && !t.IsAbstract) || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType);
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, bool all)
		{
			foreach (FieldInfo f in InstanceFields(source.GetType()))
				if (all ? !f.IsInitOnly : IsSerialized(f))
					f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
			if (target is Component)
				ApplySerializerDefaults(target);
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			if (value is Object)
			{
				object mapped;
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (value is Array)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(CopyValue(source.GetValue(i), map, depth), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map, depth));
				return copy;
			}
			if (depth > 7 || !(type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false)) || type.GetConstructor(Type.EmptyTypes) == null && !type.IsValueType)
				return value;
			object clone = type.IsValueType ? value : Activator.CreateInstance(type);
			foreach (FieldInfo f in InstanceFields(type))
				if (!f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute), false))
					f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1));
			return clone;
		}

		/// <summary>Gives null serialized fields of a script what Unity's serializer would: "", empty arrays and lists, new instances.</summary>
		internal static void ApplySerializerDefaults(object target, int depth = 0)
		{
			if (depth > 7 || target == null)
				return;
			foreach (FieldInfo f in InstanceFields(target.GetType()))
			{
				if (IsEngineType(f.DeclaringType) || !IsSerialized(f))
					continue;
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (value == null)
				{
					if (t == typeof(string))
						value = "";
					else if (t.IsArray)
						value = Array.CreateInstance(t.GetElementType(), 0);
					else if (!typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
						value = Activator.CreateInstance(t);
					else
						continue;
					f.SetValue(target, value);
				}
				if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && !IsEngineType(t))
				{
					ApplySerializerDefaults(value, depth + 1);
					f.SetValue(target, value);
				}
				else if (t.IsArray && !typeof(Object).IsAssignableFrom(t.GetElementType()) && !t.GetElementType().IsPrimitive)
				{
					Array array = (Array)value;
					for (int i = 0; i < array.Length; i++)
					{
						object item = array.GetValue(i);
						if (item == null && t.GetElementType() == typeof(string))
							item = "";
						else if (item == null && t.GetElementType().GetConstructor(Type.EmptyTypes) != null)
							item = Activator.CreateInstance(t.GetElementType());
						if (item != null && !(item is string) && !IsEngineType(item.GetType()))
							ApplySerializerDefaults(item, depth + 1);
						array.SetValue(item, i);
					}
				}
				else if (!t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false) && !IsEngineType(t))
					ApplySerializerDefaults(value, depth + 1);
			}
		}
	}
}
