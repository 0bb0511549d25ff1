// Stands in for the Unity engine: the player loop (frames, lifecycle messages, coroutines, invokes), time, keys and scene loading.
// Engine is the host's entry: it registers the scenes, loads one, presses keys and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Routine { public MonoBehaviour owner; public IEnumerator root; public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public object wait; public float until; }
		internal class Pending { public MonoBehaviour owner; public string method; public float at; public Pending(MonoBehaviour o, string m, float a) { owner = o; method = m; at = a; } }

		/// <summary>The scenes of the build, by index: each builds its objects.</summary>
		public static List<Action> Scenes = new List<Action>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Routine> routines = new List<Routine>();
		internal static List<Pending> invokes = new List<Pending>();
		internal static List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static Scene activeScene;
		static bool loading;
		internal static long created;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Destroys every object and sets time back to zero.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList()) Object.Destroy(g);
			behaviours.Clear(); routines.Clear(); invokes.Clear(); loads.Clear(); pressed.Clear(); Physics.contacts.Clear();
			Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
			Time.timeScale = 1;
			activeScene = new Scene();
		}

		/// <summary>Loads scene <paramref name="index"/> at once, as a scene change does.</summary>
		public static void Load(int index)
		{
			Scene old = activeScene;
			foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) Object.Destroy(g);
			activeScene = new Scene { buildIndex = index, name = Scenes[index].Method.Name };
			int first = objects.Count;
			loading = true;
			try { Scenes[index](); } finally { loading = false; }
			foreach (GameObject g in objects.Skip(first).Where(g => g.transform.parent == null).ToList()) Awaken(g);
			behaviours.Sort((a, b) => a.order.CompareTo(b.order));
			SceneManager.Raise(old, activeScene);
		}

		/// <summary>The key is down during the next frame.</summary>
		public static void Press(KeyCode key) { pressed.Add(key); }

		/// <summary>One frame of <paramref name="deltaTime"/> seconds, with one physics step.</summary>
		public static void Step(float deltaTime)
		{
			Time.unscaledDeltaTime = deltaTime;
			Time.unscaledTime += deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			// A queued async load finishes whole at the start of the next frame, and its progress
			// jumps to 1 only afterwards, whereas Unity loads in the background over several
			// frames.
			foreach (AsyncOperation op in loads.Where(l => l.allowSceneActivation).ToList())
			{
				loads.Remove(op);
				Load(op.scene);
				op.progress = 1;
			}
			behaviours.RemoveAll(b => b.destroyed);
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (!mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) { mb.started = true; Send(mb, "Start"); }
			// One physics step runs per frame whatever the frame's length, whereas Unity runs as
			// many fixed steps of its fixed timestep as the elapsed time needs.
			if (Time.deltaTime > 0)
			{
				Physics.Simulate();
				Resume(r => r.wait is WaitForFixedUpdate);
			}
			// Only Update is sent each frame; Unity also sends FixedUpdate and LateUpdate, which
			// no script gets here.
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "Update");
			Resume(r => !(r.wait is WaitForFixedUpdate || r.wait is WaitForEndOfFrame || (r.wait is WaitForSeconds && Time.time < r.until)));
			foreach (Pending p in invokes.Where(i => Time.time >= i.at).ToList())
			{
				invokes.Remove(p);
				if (!p.owner.destroyed) Send(p.owner, p.method);
			}
			Resume(r => r.wait is WaitForEndOfFrame);
			pressed.Clear();
		}

		internal static void Send(Component target, string method, params object[] args)
		{
			MethodInfo info;
			if (!methods.TryGetValue((target.GetType(), method), out info))
			{
				for (Type t = target.GetType(); info == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
					info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
				methods[(target.GetType(), method)] = info;
			}
			if (info == null) return;
			try { info.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		internal static void Report(Exception e) { Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

		internal static void Awaken(GameObject go) { if (go.activeInHierarchy) ActivationChanged(go, true); }

		internal static void Awaken(MonoBehaviour mb)
		{
			if (loading || !mb.gameObject.activeInHierarchy) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				behaviours.Add(mb);
				Send(mb, "Awake");
			}
			if (mb.enabled && !mb.destroyed) Send(mb, "OnEnable");
		}

		/// <summary>The object's tree came alive or went inactive.</summary>
		internal static void ActivationChanged(GameObject go, bool active, bool top = true)
		{
			if (!top && !go.active) return;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (active) Awaken(mb);
				else
				{
					if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
					routines.RemoveAll(r => r.owner == mb);
				}
			}
			foreach (Transform child in go.transform.children.ToList()) ActivationChanged(child.gameObject, active, false);
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return;
			}
			Routine r = new Routine { owner = owner, root = routine };
			r.stack.Push(routine);
			routines.Add(r);
			Advance(r);
		}

		static void Resume(Func<Routine, bool> due)
		{
			foreach (Routine r in routines.Where(due).ToList())
				if (routines.Contains(r)) Advance(r);
		}

		static void Advance(Routine r)
		{
			while (true)
			{
				IEnumerator top = r.stack.Peek();
				bool next;
				try { next = top.MoveNext(); }
				catch (Exception e) { Report(e); routines.Remove(r); return; }
				if (!routines.Contains(r)) return;
				if (!next)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) { routines.Remove(r); return; }
					continue;
				}
				if (top.Current is IEnumerator nested) { r.stack.Push(nested); continue; }
				r.wait = top.Current;
				if (r.wait is WaitForSeconds w) r.until = Time.time + w.seconds;
				return;
			}
		}
	}

	public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public class WaitForEndOfFrame { }
	public class WaitForFixedUpdate { }

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public enum KeyCode { None, Space, Return, Escape, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.pressed.Contains(key); }
		public static bool anyKeyDown { get { return Engine.pressed.Count > 0; } }
	}

	public class AsyncOperation
	{
		internal int scene;
		public float progress = 0.9f;
		public bool allowSceneActivation = true;
	}

	public static class Application
	{
		/// <summary>
		/// Only prints a line, where Unity closes the player.
		/// </summary>
		public static void Quit() { Console.WriteLine("Application.Quit"); }
		/// <summary>
		/// Only prints the URL, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL " + url); }
		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation { scene = index };
			Engine.loads.Add(op);
			return op;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
		public string name;
	}

	public static class SceneManager
	{
		public static event Action<Scene, Scene> activeSceneChanged;
		public static Scene GetActiveScene() { return Engine.activeScene; }
		internal static void Raise(Scene old, Scene current) { if (activeSceneChanged != null) activeSceneChanged(old, current); }
	}
}
