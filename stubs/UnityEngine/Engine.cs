// Stand-in for the Unity engine's player loop. Not part of Unity's API: the start program (play/)
// and the tests drive the game through it. It keeps the scene's objects, sends the MonoBehaviour
// messages in Unity's order, runs frames, copies objects for Instantiate, and loads the scenes that
// play/ registers by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static List<GameObject> s_Objects = new List<GameObject>();
		static List<Object> s_DestroyQueue = new List<Object>();
		static List<KeyValuePair<Object, float>> s_DestroyTimed = new List<KeyValuePair<Object, float>>();
		static int s_Defer;
		static List<Component> s_Pending = new List<Component>();
		static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static List<string> s_SceneOrder = new List<string>();
		static string s_PendingLevel;
		static Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		/// <summary>Exceptions thrown by the game's messages, logged as Unity logs them.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>While true, new GameObjects are assets (prefabs): outside the scene, never sent messages.</summary>
		public static bool BuildingAssets;
		public static string LoadedLevelName = "";
		public static int LoadedLevel;
		public static bool QuitRequested;
		public static string DataPath = "play-data";
		public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Registers a scene builder under the scene's name, for Application.LoadLevel.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
			s_Scenes[name] = build;
		}
		public static bool HasScene(string name) { return s_Scenes.ContainsKey(name); }

		/// <summary>Builds a prefab: what build() creates is kept outside the scene until instantiated.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			bool was = BuildingAssets;
			BuildingAssets = true;
			try { return build(); }
			finally { BuildingAssets = was; }
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (!go.m_IsAsset && !go.m_Destroyed) yield return go;
		}
		internal static List<Object> FindAll(Type type)
		{
			List<Object> r = new List<Object>();
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) r.Add(c);
			}
			return r;
		}

		// ---- messages ----
		internal static MethodInfo FindMethod(Type t, string name)
		{
			string key = t.FullName + ":" + name;
			MethodInfo m;
			if (s_Methods.TryGetValue(key, out m)) return m;
			for (Type c = t; c != null && c != typeof(MonoBehaviour) && m == null; c = c.BaseType)
				foreach (MethodInfo mi in c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod) { m = mi; break; }
			return s_Methods[key] = m;
		}
		/// <summary>Sends a message; true when the behaviour has a method of that name.</summary>
		public static bool Send(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				args = new object[] { arg != null && pt.IsInstanceOfType(arg) ? arg : pt.IsValueType ? Activator.CreateInstance(pt) : null };
			}
			try
			{
				object r = m.Invoke(mb, args);
				if (r is IEnumerator && mb.gameObject.activeInHierarchy) mb.StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}
		public static void LogException(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// ---- life cycle ----
		internal static void ComponentAdded(Component c)
		{
			if (c.m_GameObject.m_IsAsset) return;
			if (s_Defer > 0) { s_Pending.Add(c); return; }
			Wake(c);
		}
		static void Wake(Component c)
		{
			// As in Unity, a particle system with playOnAwake plays when its object first becomes active.
			ParticleSystem ps = c as ParticleSystem;
			if (ps != null && !ps.m_Awoken && !ps.m_Destroyed && ps.gameObject.activeInHierarchy) { ps.m_Awoken = true; if (ps.playOnAwake) ps.Play(false); }
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
			if (!mb.m_Awoken) { mb.m_Awoken = true; Send(mb, "Awake", null); }
			if (mb.m_Enabled && !mb.m_OnEnableSent && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) { mb.m_OnEnableSent = true; Send(mb, "OnEnable", null); }
		}
		static void Sleep(MonoBehaviour mb)
		{
			mb.m_Coroutines.Clear();
			if (mb.m_OnEnableSent) { mb.m_OnEnableSent = false; Send(mb, "OnDisable", null); }
		}
		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			if (go.m_IsAsset) return;
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			List<Component> all = new List<Component>();
			go.Collect(typeof(MonoBehaviour), all, true);
			if (now) go.Collect(typeof(ParticleSystem), all, true);
			foreach (Component c in all)
			{
				if (now) { if (s_Defer > 0) s_Pending.Add(c); else Wake(c); }
				else if (!c.gameObject.activeInHierarchy) Sleep((MonoBehaviour)c);
			}
		}
		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || b.m_GameObject.m_IsAsset || !b.m_GameObject.activeInHierarchy) return;
			if (b.m_Enabled) Wake(mb);
			else if (mb.m_OnEnableSent) { mb.m_OnEnableSent = false; Send(mb, "OnDisable", null); }
		}
		static void BeginDefer() { s_Defer++; }
		static void EndDefer()
		{
			if (--s_Defer > 0) return;
			while (s_Pending.Count > 0)
			{
				List<Component> p = new List<Component>(s_Pending);
				s_Pending.Clear();
				foreach (Component c in p) Wake(c);
			}
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object o) { if (!o.m_DestroyQueued) { o.m_DestroyQueued = true; s_DestroyQueue.Add(o); } }
		internal static void DestroyLater(Object o, float t) { s_DestroyTimed.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
		internal static void DestroyNow(Object o)
		{
			if (o.m_Destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
				go.m_Destroyed = true;
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				s_Objects.Remove(go);
			}
			else if (o is Transform) DestroyNow(((Transform)o).gameObject);
			else if (o is Component) { DestroyComponent((Component)o); ((Component)o).m_GameObject.m_Components.Remove((Component)o); }
			else o.m_Destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !c.m_GameObject.m_IsAsset)
			{
				Sleep(mb);
				if (mb.m_Awoken) Send(mb, "OnDestroy", null);
			}
			c.m_Destroyed = true;
		}

		// ---- Instantiate ----
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			BeginDefer();
			try
			{
				GameObject copy = CopyTree(src, map);
				copy.name = src.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> p in map)
					if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
				List<GameObject> gos = new List<GameObject>();
				foreach (Object o in map.Values) if (o is GameObject) gos.Add((GameObject)o);
				foreach (GameObject go in gos) { go.m_IsAsset = BuildingAssets; s_Objects.Add(go); }
				foreach (GameObject go in gos) foreach (Component c in go.m_Components) ComponentAdded(c);
				return map[original];
			}
			finally { EndDefer(); }
		}
		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(true);
			go.name = src.name; go.tag = src.tag; go.layer = src.layer; go.m_Active = src.m_Active;
			map[src] = go;
			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed) continue;
				Component n = c is Transform ? new Transform() : (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour) ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
				go.Attach(n);
				map[c] = n;
			}
			Transform st = src.transform, t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (Transform child in st.m_Children)
			{
				if (child.gameObject.m_Destroyed) continue;
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.m_Parent = t;
				t.m_Children.Add(cc.transform);
			}
			return go;
		}
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, MapValue(f.GetValue(from), map, engineType));
				}
			}
		}
		static object MapValue(object v, Dictionary<Object, Object> map, bool engineType)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is Array)
			{
				Array a = (Array)v, r = Array.CreateInstance(v.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(MapValue(a.GetValue(i), map, engineType), i);
				return r;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(MapValue(e, map, engineType));
				return l;
			}
			if (t.IsValueType || engineType || !t.IsSerializable) return v;
			object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, c, map);
			return c;
		}

		// ---- the frame ----
		public static int FrameCount;

		/// <summary>Runs one frame: Start, FixedUpdate, the mouse events, Update, coroutines, Invoke, LateUpdate, OnPostRender, OnGUI, then
		/// the destruction and level loading of the frame's end.</summary>
		public static void Step()
		{
			Time.Advance();
			Input.BeginFrame();
			FrameCount++;
			// FixedUpdate goes out exactly once per frame here, whatever Time.fixedDeltaTime
			// holds, whereas Unity sends it as many times as fixed steps fit into the elapsed
			// time, which can be zero or several.
			RunMessage("FixedUpdate");
			MouseEvents.Step();
			RunMessage("Update");
			foreach (MonoBehaviour mb in Behaviours()) if (Live(mb)) { mb.StepCoroutines(); }
			foreach (MonoBehaviour mb in Behaviours()) if (Live(mb)) { mb.StepInvokes(); }
			RunMessage("LateUpdate");
			foreach (MonoBehaviour mb in Behaviours())
				if (Live(mb) && mb.m_Started && mb.GetComponent<Camera>() != null && mb.GetComponent<Camera>().enabled) Send(mb, "OnPostRender", null);
			// OnGUI is sent once per frame here, while Unity can call it several times a frame,
			// once for each GUI event such as layout and repaint.
			RunMessage("OnGUI");
			EndOfFrame();
			Input.EndFrame();
		}
		static void RunStarts()
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (Live(mb) && !mb.m_Started) { mb.m_Started = true; Send(mb, "Start", null); }
		}
		static void RunMessage(string name)
		{
			RunStarts();
			foreach (MonoBehaviour mb in Behaviours()) if (Live(mb) && mb.m_Started) Send(mb, name, null);
		}
		static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && mb.gameObject.activeInHierarchy; }
		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects()) foreach (Component c in go.m_Components) if (c is MonoBehaviour) l.Add((MonoBehaviour)c);
			return l;
		}
		/// <summary>Sends a message to every live behaviour (OnApplicationPause, OnApplicationQuit).</summary>
		public static void Broadcast(string name, object arg)
		{
			foreach (MonoBehaviour mb in Behaviours()) if (!mb.m_Destroyed && mb.m_Awoken) Send(mb, name, arg);
		}
		static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, float> p in s_DestroyTimed.ToArray())
				if (Time.time >= p.Value) { s_DestroyTimed.Remove(p); QueueDestroy(p.Key); }
			while (s_DestroyQueue.Count > 0)
			{
				Object[] q = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in q) DestroyNow(o);
			}
			if (s_PendingLevel != null) { string l = s_PendingLevel; s_PendingLevel = null; LoadLevelNow(l); }
		}

		// ---- levels ----
		internal static void RequestLevel(string name)
		{
			if (!s_Scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
			s_PendingLevel = name;
		}
		/// <summary>Loads a scene at once: destroys all but DontDestroyOnLoad objects, builds the scene, sends OnLevelWasLoaded.</summary>
		public static void LoadLevelNow(string name)
		{
			foreach (GameObject go in SceneObjects())
				if (go.transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
			s_DestroyQueue.Clear();
			LoadedLevelName = name;
			// The index is the scene's place in registration order, counting from zero; Unity's
			// loadedLevel is the scene's index in the build settings.
			LoadedLevel = s_SceneOrder.IndexOf(name);
			Time.LevelLoaded();
			BeginDefer();
			try { s_Scenes[name](); }
			finally { EndDefer(); }
			Debug.Log("Loaded level " + name);
			foreach (MonoBehaviour mb in Behaviours()) if (Live(mb)) Send(mb, "OnLevelWasLoaded", LoadedLevel);
		}

		/// <summary>Destroys every object and forgets the scene state (tests start from here).</summary>
		public static void Reset()
		{
			foreach (GameObject go in SceneObjects()) if (go.transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear(); s_DestroyQueue.Clear(); s_DestroyTimed.Clear(); s_Pending.Clear();
			s_PendingLevel = null; LoadedLevelName = ""; QuitRequested = false; Exceptions.Clear();
			Time.Reset(); Input.Reset(); PlayerPrefs.Reload(); Screen.Reset();
		}
	}
}
