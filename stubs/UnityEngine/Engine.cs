// Stand-in for the Unity engine (not Unity itself): the frame loop, scenes, the MonoBehaviour life cycle,
// coroutines, Invoke and Destroy. The host (player/ or a test) registers the scenes and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public string method;
			public float at;
			public float repeat;
		}

		class Scene
		{
			public string name;
			public string[] views;
		}

		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<Scene> scenes = new List<Scene>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double lastFrame = -1;
		static string pendingScene;

		/// <summary>Folder that Resources.Load reads; the Resources folder beside the program by default.</summary>
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Application.persistentDataPath.</summary>
		public static string PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-standin");

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;

		/// <summary>Exceptions that scripts threw inside engine callbacks (they are logged and the frame goes on, as in Unity).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static string LoadedScene { get; private set; } = string.Empty;

		internal static int LoadedSceneIndex { get { return scenes.FindIndex(s => s.name == LoadedScene); } }

		public static double RealTime { get { return clock.Elapsed.TotalSeconds; } }

		public static void RegisterScene(string name, params string[] rootViews)
		{
			scenes.Add(new Scene { name = name, views = rootViews });
		}

		internal static void RequestScene(string name) { pendingScene = name; }

		internal static void RequestScene(int index) { pendingScene = scenes[index].name; }

		/// <summary>Loads a registered scene at once: every object not kept by DontDestroyOnLoad goes, the scene's root
		/// views are instantiated, then woken.</summary>
		public static void LoadScene(string name)
		{
			Scene scene = scenes.Find(s => s.name == name);
			if (scene == null) throw new ArgumentException("scene not registered: " + name);
			pendingScene = null;
			foreach (GameObject root in roots.ToArray())
			{
				if (!root.persistent) DestroyNow(root);
			}
			LoadedScene = name;
			List<GameObject> created = new List<GameObject>();
			foreach (string view in scene.views)
			{
				GameObject prefab = ViewLoader.Load(view);
				created.Add(Cloner.CloneHierarchy(prefab, false, prefab.name));
			}
			foreach (GameObject go in created) Activate(go);
		}

		/// <summary>Runs one frame with the time passed on the real clock since the last frame.</summary>
		public static void Frame()
		{
			double now = RealTime;
			float dt = lastFrame < 0 ? 0.02f : (float)(now - lastFrame);
			Frame(dt);
		}

		/// <summary>Runs one frame of the given length.</summary>
		public static void Frame(float dt)
		{
			lastFrame = RealTime;
			Time.Advance(dt);
			Input.BeginFrame();
			if (pendingScene != null) LoadScene(pendingScene);
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.started && Live(mb) && mb.enabled)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started && Live(mb) && mb.enabled) Call(mb, "Update");
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!Live(mb)) continue;
				foreach (Invocation inv in mb.invocations.ToArray())
				{
					if (inv.at > Time.time || !mb.invocations.Contains(inv)) continue;
					if (inv.repeat > 0) inv.at += inv.repeat;
					else mb.invocations.Remove(inv);
					Call(mb, inv.method);
				}
			}
			// Unlike Unity, this frame loop calls neither LateUpdate nor FixedUpdate, so scripts
			// that rely on them never get those calls here.
			StepCoroutines(false);
			StepCoroutines(true);
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
			{
				if (d.Value > Time.time) continue;
				destroyQueue.Remove(d);
				DestroyNow(d.Key);
			}
			Input.EndFrame();
		}

		/// <summary>Runs frames on the real clock until the condition holds or the time runs out; true when it held.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			double end = RealTime + seconds;
			while (!condition())
			{
				if (RealTime > end || QuitRequested) return false;
				Frame();
				System.Threading.Thread.Sleep(5);
			}
			return true;
		}

		/// <summary>Runs frames for the given time on the real clock.</summary>
		public static void Run(float seconds)
		{
			RunUntil(() => false, seconds);
		}

		/// <summary>The application loses or regains the focus (OnApplicationFocus).</summary>
		public static void SetFocus(bool focus)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (Live(mb) && mb.enabled) Call(mb, "OnApplicationFocus", focus);
			}
		}

		/// <summary>Destroys every object, kept ones too, and forgets the running state (between tests).</summary>
		public static void Reset()
		{
			foreach (GameObject root in roots.ToArray()) DestroyNow(root);
			roots.Clear();
			behaviours.Clear();
			running.Clear();
			destroyQueue.Clear();
			pendingScene = null;
			QuitRequested = false;
			Exceptions.Clear();
			LoadedScene = string.Empty;
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.go != null && mb.go.activeInHierarchy; }

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) { running.Remove(c); continue; }
				if (c.Ready(endOfFrame)) c.Step();
				if (c.done) running.Remove(c);
			}
		}

		/// <summary>The objects at the top of the scene, in order.</summary>
		public static GameObject[] RootObjects() { return roots.ToArray(); }

		internal static void AddRoot(GameObject go)
		{
			if (!go.isAsset && !go.destroyed && !roots.Contains(go)) roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject root in roots.ToArray()) Collect(root, type, found);
			return found;
		}

		static void Collect(GameObject go, Type type, List<Object> found)
		{
			if (!go.activeSelf || go.destroyed) return;
			if (type.IsInstanceOfType(go)) found.Add(go);
			foreach (Component c in go.components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, type, found);
		}

		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				AwakeComponent(c);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf) Activate(child.gameObject);
			}
		}

		internal static void AwakeComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || c.destroyed) return;
			if (!b.awoken)
			{
				b.awoken = true;
				if (b is MonoBehaviour mb) behaviours.Add(mb);
				Call(b, "Awake");
			}
			if (b.enabled && !b.destroyed && b.go.activeInHierarchy) Call(b, "OnEnable");
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is Behaviour b && b.awoken && b.enabled) Call(b, "OnDisable");
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				MarkDestroyed(go);
				if (go.transform.parentField != null) go.transform.Detach();
				roots.Remove(go);
			}
			else if (obj is Transform t)
			{
				DestroyNow(t.gameObject);
			}
			else if (obj is Component c)
			{
				if (c is Behaviour b && b.awoken && b.enabled && c.go != null && c.go.activeInHierarchy) Call(b, "OnDisable");
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				if (c is Behaviour b2 && b2.awoken) Call(b2, "OnDestroy");
				c.destroyed = true;
				if (c.go != null) c.go.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is Behaviour b && b.awoken) Call(b, "OnDestroy");
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					mb.invocations.Clear();
					behaviours.Remove(mb);
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			foreach (Transform child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
		}

		/// <summary>Calls a script's message method (any visibility, inherited ones too) when it has one; exceptions are
		/// logged as Unity does.</summary>
		internal static void Call(object target, string method, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), method, args.Length);
			if (m == null) return;
			try
			{
				object r = m.Invoke(target, m.GetParameters().Length == args.Length ? args : null);
				if (r is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + "." + name + "/" + argCount;
			lock (methods)
			{
				if (methods.TryGetValue(key, out MethodInfo cached)) return cached;
			}
			MethodInfo found = null;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && (m.GetParameters().Length == argCount || m.GetParameters().Length == 0))
					{
						if (found == null || m.GetParameters().Length == argCount) found = m;
					}
				}
			}
			lock (methods)
			{
				methods[key] = found;
			}
			return found;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		float resumeAt;
		int yieldFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
			Engine.running.Add(this);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || yieldFrame == Time.frameCount) return false;
			if (wait is WaitForSeconds) return Time.time >= resumeAt;
			if (wait is WWW w) return w.isDone;
			if (wait is Coroutine c) return c.done;
			return true;
		}

		internal void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
					break;
				}
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				wait = y;
				yieldFrame = Time.frameCount;
				if (y is WaitForSeconds s) resumeAt = Time.time + s.seconds;
				break;
			}
			if (done) owner.coroutines.Remove(this);
		}
	}
}
