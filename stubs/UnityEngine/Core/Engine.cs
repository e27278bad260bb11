// Stand-in for Unity's player loop: runs frames, the life cycle of components, destroys and scene loads.
//
// Public API (the Player and the tests drive the engine with it):
//   Engine.FrameStep        seconds one frame lasts (default 1/30); Time advances by it each frame.
//   Engine.Frame()          runs exactly one frame: scene load if one is pending, Start, Update, animators, invokes,
//                           coroutines, LateUpdate, end-of-frame coroutines, then pending destroys.
//   Engine.RunFrames(n)     runs up to n frames, stopping early when the game has quit; returns frames run.
//   Engine.SceneBuilder     called with a scene's name to make its root objects (SceneManager.LoadScene);
//                           Awake and OnEnable of what it makes run once it has returned, as for a scene file.
//   Engine.AssetBuilder     called with each placeholder asset (Resources, asset bundles) and its path, to give it
//                           what the asset's file held (a prefab's scripts); what it leaves stays blank.
//   Engine.AssetType        the class of the asset at a path where the code asks for any Object (a ScriptableObject
//                           that the file held); null: a GameObject.
//   Engine.HasQuit          true once the game called Application.Quit.
//   Engine.DataRoot         the folder that holds Application.persistentDataPath, dataPath, PlayerPrefs, …
//                           (default: env var GAME_DATA_ROOT, else ./UserData).
//   Engine.CreatePrefab(n)  a GameObject that is an asset (a prefab): in no scene, no life cycle; Instantiate
//                           makes live copies of it.
//   Engine.Pause(paused)    tells every script OnApplicationPause(paused), as when the app goes to the background.
//   Engine.Reset()          destroys every scene object (assets stay) and starts time and scenes anew (for tests).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameStep = 1f / 30f;

		public static Action<string> SceneBuilder;

		public static Action<Object, string> AssetBuilder;

		public static Func<string, Type> AssetType;

		public static bool HasQuit { get; internal set; }

		static string s_DataRoot;

		public static string DataRoot
		{
			get
			{
				if (s_DataRoot == null)
				{
					var env = Environment.GetEnvironmentVariable("GAME_DATA_ROOT");
					s_DataRoot = System.IO.Path.GetFullPath(string.IsNullOrEmpty(env) ? "UserData" : env);
				}
				return s_DataRoot;
			}
			set { s_DataRoot = value == null ? null : System.IO.Path.GetFullPath(value); }
		}

		public static void Frame()
		{
			if (HasQuit)
				return;
			InstallContext();
			Time.Advance(FrameStep);
			SceneManagement.SceneManager.RunPending();
			s_Context.Run();
			RunStarts();
			ForEachBehaviour("Update");
			Animator.UpdateAll();
			Invokes.Run();
			Coroutines.Resume(false);
			s_Context.Run();
			ForEachBehaviour("LateUpdate");
			Coroutines.Resume(true);
			RunDestroys();
			if (s_Destroyed)
			{
				s_GameObjects.RemoveAll(go => !go.Exists);
				s_Behaviours.RemoveAll(mb => !mb.Exists);
				s_Destroyed = false;
			}
		}

		public static int RunFrames(int count)
		{
			var run = 0;
			while (run < count && !HasQuit)
			{
				Frame();
				run++;
			}
			return run;
		}

		public static void Pause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
		}

		public static GameObject CreatePrefab(string name)
		{
			return new GameObject(name, true);
		}

		public static void Reset()
		{
			// The game's log callbacks end with it: what its objects log while they are torn down reaches none.
			Application.Reset();
			// Assets (prefabs) are not scene objects: they stay, as the game's caches of them do. An object that an
			// OnDestroy makes while the rest are torn down (a singleton asked for anew) goes with them.
			for (var pass = 0; pass < 10 && SceneRoots().Any(); pass++)
				foreach (var go in SceneRoots().ToArray())
					if (go.Exists)
						DestroyNow(go);
			s_GameObjects.RemoveAll(go => !go.Exists || !go.IsAssetTree);
			s_Behaviours.Clear();
			s_PendingDestroys.Clear();
			s_Loading = false;
			Coroutines.Reset();
			Invokes.Reset();
			Time.Reset();
			SceneManagement.SceneManager.Reset();
			HasQuit = false;
		}

		// ---- registry ----

		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

		internal static void Register(GameObject go)
		{
			s_GameObjects.Add(go);
		}

		// A destroyed object leaves the lists at the end of the frame, all at once (one Remove compares it with each object).
		static bool s_Destroyed;

		internal static void Unregister(GameObject go)
		{
			s_Destroyed = true;
		}

		// Live GameObjects that are in the scene (not prefab assets).
		internal static IEnumerable<GameObject> SceneObjects()
		{
			return s_GameObjects.Where(go => go.Exists && !go.IsAssetTree).ToArray();
		}

		internal static IEnumerable<GameObject> SceneRoots()
		{
			return SceneObjects().Where(go => go.transform.parent == null);
		}

		// Components of the given type on active GameObjects in the scene (FindObjectOfType); GameObjects too.
		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (var go in SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (var c in go.m_Components.ToArray())
				{
					if (c.Exists && type.IsInstanceOfType(c))
						yield return c;
				}
			}
		}

		// ---- messages by name ----

		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// The methods of that name on the type and its bases, most derived first (private ones included).
		static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Methods.TryGetValue(type, out byName))
				s_Methods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				var list = new List<MethodInfo>();
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
				byName[name] = found = list.ToArray();
			}
			return found;
		}

		internal static bool HasMethod(object target, string name)
		{
			return Methods(target.GetType(), name).Length > 0;
		}

		// Whether the type has a parameterless method of that name (a life-cycle message).
		static bool HasMessage(object target, string name)
		{
			var key = new KeyValuePair<Type, string>(target.GetType(), name);
			bool has;
			if (!s_HasMessage.TryGetValue(key, out has))
				s_HasMessage[key] = has = Methods(key.Key, name).Any(m => m.GetParameters().Length == 0);
			return has;
		}

		static readonly Dictionary<KeyValuePair<Type, string>, bool> s_HasMessage = new Dictionary<KeyValuePair<Type, string>, bool>();

		// Calls target.name(value) or target.name() as Unity does for messages (withValue false: only
		// name()); the most derived method wins. Logs what the call throws.
		internal static object CallByName(object target, string name, object value, bool withValue)
		{
			MethodInfo chosen = null;
			object[] args = null;
			foreach (var m in Methods(target.GetType(), name))
			{
				var ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (chosen == null)
						chosen = m;
					if (!withValue)
						break;
				}
				else if (withValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					chosen = m;
					args = new[] { value };
					break;
				}
			}
			if (chosen == null)
				return null;
			try
			{
				return chosen.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
				return null;
			}
		}

		// Sends a message to every MonoBehaviour on the GameObject; true if one had the method.
		internal static bool Send(GameObject go, string name, object value)
		{
			var found = false;
			foreach (var c in go.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || !mb.Exists || !HasMethod(mb, name))
					continue;
				found = true;
				CallByName(mb, name, value, true);
			}
			return found;
		}

		// Calls a life-cycle message; an IEnumerator that it returns (Start) runs as a coroutine.
		static void Message(Component c, string name)
		{
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				var result = CallByName(mb, name, null, false);
				var routine = result as System.Collections.IEnumerator;
				if (routine != null)
					mb.StartCoroutine(routine);
			}
			else if (c is ILifeCycle)
			{
				try
				{
					((ILifeCycle)c).OnMessage(name);
				}
				catch (Exception e)
				{
					LogException(e);
				}
			}
		}

		// ---- life cycle ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				LogError("AddComponent: " + type + " is not a component that can be added");
				return null;
			}
			if (type == typeof(Transform))
				return go.transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			var mb = c as MonoBehaviour;
			if (mb != null)
				s_Behaviours.Add(mb);
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && go.GetComponent(t) == null && !t.IsAbstract)
						go.AddComponent(t);
			SerializedFields.Fill(c);
			if (go.activeInHierarchy && !s_Loading)
				Activate(c);
			return c;
		}

		// A fresh component of the same type on the copy that Instantiate makes; its fields are copied after.
		internal static Component AttachCopy(GameObject go, Component original)
		{
			var c = (Component)Activator.CreateInstance(original.GetType(), true);
			c.m_GameObject = go;
			var b = c as Behaviour;
			if (b != null)
				b.m_Enabled = ((Behaviour)original).m_Enabled;
			go.m_Components.Add(c);
			var mb = c as MonoBehaviour;
			if (mb != null)
				s_Behaviours.Add(mb);
			return c;
		}

		// While the scene builder makes a scene, Awake and OnEnable wait until the whole scene exists.
		static bool s_Loading;

		internal static void BuildScene(string name)
		{
			s_Loading = true;
			try
			{
				if (SceneBuilder != null)
					SceneBuilder(name);
			}
			catch (Exception e)
			{
				LogException(e);
			}
			finally
			{
				s_Loading = false;
			}
			foreach (var root in SceneRoots())
				ActivateTree(root);
		}

		// Awake (once) and OnEnable for a component whose GameObject is active.
		static void Activate(Component c)
		{
			if (!c.Exists)
				return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Message(c, "Awake");
			}
			var b = c as Behaviour;
			if (c.Exists && (b == null || b.m_Enabled) && !c.m_OnEnabled && c.gameObject.activeInHierarchy)
			{
				c.m_OnEnabled = true;
				Message(c, "OnEnable");
			}
		}

		static void Deactivate(Component c)
		{
			if (!c.m_OnEnabled)
				return;
			c.m_OnEnabled = false;
			Message(c, "OnDisable");
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			if (!b.m_GameObject.activeInHierarchy || !b.m_Awoken)
				return;
			if (b.m_Enabled)
				Activate(b);
			else
				Deactivate(b);
		}

		internal static Dictionary<GameObject, bool> CollectActivity(GameObject go)
		{
			var d = new Dictionary<GameObject, bool>();
			foreach (var t in go.transform.SelfAndDescendants())
				d[t.gameObject] = t.gameObject.activeInHierarchy;
			return d;
		}

		internal static void ApplyActivityChange(GameObject go, Dictionary<GameObject, bool> before)
		{
			if (s_Loading)
				return;
			foreach (var pair in before)
			{
				var g = pair.Key;
				if (!g.Exists)
					continue;
				var now = g.activeInHierarchy;
				if (now == pair.Value)
					continue;
				if (now)
				{
					foreach (var c in g.m_Components.ToArray())
						if (g.activeInHierarchy)
							Activate(c);
				}
				else
				{
					foreach (var c in g.m_Components.ToArray())
						Deactivate(c);
					Coroutines.StopAll(g);
				}
			}
		}

		// Life cycle of the copies that Instantiate made, once the whole copy exists.
		internal static void ActivateTree(GameObject root)
		{
			if (s_Loading)
				return;
			foreach (var t in root.transform.SelfAndDescendants())
				if (t.gameObject.activeInHierarchy)
					foreach (var c in t.gameObject.m_Components.ToArray())
						if (t.gameObject.activeInHierarchy)
							Activate(c);
		}

		static void RunStarts()
		{
			foreach (var mb in s_Behaviours.ToArray())
			{
				if (!mb.Exists || mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled)
					continue;
				mb.m_Started = true;
				Message(mb, "Start");
			}
		}

		static void ForEachBehaviour(string message)
		{
			foreach (var mb in s_Behaviours.ToArray())
			{
				if (!mb.Exists || !mb.m_Started || !mb.isActiveAndEnabled || !HasMessage(mb, message))
					continue;
				CallByName(mb, message, null, false);
			}
		}

		internal static void InitScriptableObject(ScriptableObject so)
		{
			SerializedFields.Fill(so);
			CallByName(so, "Awake", null, false);
			CallByName(so, "OnEnable", null, false);
		}

		// Tells every MonoBehaviour in the scene a message with one argument (OnApplicationPause, …).
		internal static void Broadcast(string message, object value)
		{
			foreach (var mb in s_Behaviours.ToArray())
				if (mb.Exists && mb.m_Awoken && mb.gameObject.activeInHierarchy && HasMethod(mb, message))
					CallByName(mb, message, value, true);
		}

		// ---- destroy ----

		sealed class PendingDestroy
		{
			public Object Target;
			public float Time;
		}

		static readonly List<PendingDestroy> s_PendingDestroys = new List<PendingDestroy>();

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj.m_DestroyPending && delay <= 0f)
				return;
			if (delay <= 0f)
				obj.m_DestroyPending = true;
			s_PendingDestroys.Add(new PendingDestroy { Target = obj, Time = UnityEngine.Time.time + delay });
		}

		static void RunDestroys()
		{
			foreach (var p in s_PendingDestroys.ToArray())
			{
				if (p.Time > UnityEngine.Time.time)
					continue;
				s_PendingDestroys.Remove(p);
				if (p.Target.Exists)
					DestroyNow(p.Target);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			var go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			var c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				DestroyComponent(c);
				c.m_GameObject.m_Components.Remove(c);
				return;
			}
			if (obj is ScriptableObject && obj.Exists)
			{
				CallByName(obj, "OnDisable", null, false);
				CallByName(obj, "OnDestroy", null, false);
			}
			obj.OnDestroyInternal();
		}

		static void DestroyComponent(Component c)
		{
			if (!c.Exists)
				return;
			Deactivate(c);
			if (c.m_Awoken)
				Message(c, "OnDestroy");
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				Coroutines.StopAll(mb);
				Invokes.Cancel(mb, null);
				s_Destroyed = true;
			}
			c.OnDestroyInternal();
		}

		static void DestroyGameObject(GameObject go)
		{
			if (!go.Exists)
				return;
			var all = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
			foreach (var g in all)
				foreach (var c in g.m_Components.ToArray())
					Deactivate(c);
			foreach (var g in all)
			{
				foreach (var c in g.m_Components.ToArray())
					DestroyComponent(c);
				g.OnDestroyInternal();
			}
			go.transform.DetachFromParent();
		}

		// ---- main thread ----

		// Work posted from other threads (SynchronizationContext.Post) runs on the frame loop.
		sealed class FrameContext : SynchronizationContext
		{
			readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

			public override void Post(SendOrPostCallback d, object state)
			{
				lock (m_Queue)
					m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				if (SynchronizationContext.Current == this)
					d(state);
				else
				{
					using (var done = new ManualResetEventSlim())
					{
						Post(s => { try { d(s); } finally { done.Set(); } }, state);
						done.Wait();
					}
				}
			}

			public void Run()
			{
				while (true)
				{
					KeyValuePair<SendOrPostCallback, object> item;
					lock (m_Queue)
					{
						if (m_Queue.Count == 0)
							return;
						item = m_Queue.Dequeue();
					}
					try
					{
						item.Key(item.Value);
					}
					catch (Exception e)
					{
						LogException(e);
					}
				}
			}
		}

		static readonly FrameContext s_Context = new FrameContext();

		static int s_MainThread = -1;

		// The thread that runs the frames (any thread before the first frame).
		internal static bool IsMainThread
		{
			get { return s_MainThread < 0 || s_MainThread == Thread.CurrentThread.ManagedThreadId; }
		}

		static void InstallContext()
		{
			s_MainThread = Thread.CurrentThread.ManagedThreadId;
			if (SynchronizationContext.Current != s_Context)
				SynchronizationContext.SetSynchronizationContext(s_Context);
		}

		// ---- log ----

		internal static void Log(object message)
		{
			Debug.Log(message);
		}

		internal static void LogError(object message)
		{
			Debug.LogError(message);
		}

		internal static void LogException(Exception e)
		{
			Debug.LogException(e);
		}
	}

	// Engine components that are not scripts but want the life-cycle messages (Awake, OnEnable, …).
	internal interface ILifeCycle
	{
		void OnMessage(string name);
	}
}
