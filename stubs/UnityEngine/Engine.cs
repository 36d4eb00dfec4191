// Stand-in for the engine's player loop (UnityEngine): lifecycle messages, coroutines, invokes, destroys and frames.
// Only the start and the tests drive it, through Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal object m_Wait;
		internal float m_ResumeTime;
		internal int m_YieldFrame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public static class Engine
	{
		private class InvokeCall
		{
			public MonoBehaviour Target;
			public string Method;
			public float Time;
		}

		private static readonly List<Transform> s_Roots = new List<Transform>();
		private static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();
		private static readonly List<Object> s_DestroyQueue = new List<Object>();
		private static readonly Queue<Action> s_MainThread = new Queue<Action>();
		private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		private static bool s_InEndOfFrame;
		private static bool s_Loading;

		private static int frameCount;

		/// <summary>Exceptions thrown by scripts, logged as the engine logs them.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>Empties the scene and the clock, for a new start in the same process.</summary>
		public static void Reset()
		{
			foreach (GameObject go in AllObjects())
			{
				go.m_Destroyed = true;
				go.m_Components.ForEach(c => c.m_Destroyed = true);
			}
			s_Roots.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			lock (s_MainThread) { s_MainThread.Clear(); }
			Errors.Clear();
			Time.Reset();
			Input.Reset();
			Animation.Reset();
			frameCount = 0;
		}

		/// <summary>Builds a scene: every object wakes once the whole scene is built, as at a scene load.</summary>
		public static void Load(Action build)
		{
			s_Loading = true;
			try
			{
				build();
			}
			finally
			{
				s_Loading = false;
			}
			foreach (GameObject go in RootObjects())
			{
				if (go.m_ActiveSelf) { ApplyActive(go, true); }
			}
		}

		/// <summary>Runs one frame of dt seconds.</summary>
		public static void Step(float dt)
		{
			frameCount++;
			Time.Advance(dt);
			Input.BeginFrame();
			while (true)
			{
				Action a;
				lock (s_MainThread)
				{
					if (s_MainThread.Count == 0) { break; }
					a = s_MainThread.Dequeue();
				}
				Guard(a);
			}
			foreach (Behaviour b in s_Behaviours.ToArray())
			{
				MonoBehaviour m = b as MonoBehaviour;
				if (m != null && !m.m_Started && IsRunning(m))
				{
					m.m_Started = true;
					IEnumerator routine = null;
					Guard(() => routine = Call(m, "Start", null, false) as IEnumerator);
					if (routine != null) { StartCoroutine(m, routine); }
				}
			}
			foreach (Behaviour b in s_Behaviours.ToArray())
			{
				if (b is MonoBehaviour && b.m_Started && IsRunning(b)) { Call(b, "Update", null, false); }
			}
			foreach (InvokeCall call in s_Invokes.ToArray())
			{
				if (call.Time <= Time.time)
				{
					s_Invokes.Remove(call);
					if (!call.Target.m_Destroyed) { Call(call.Target, call.Method, null, false); }
				}
			}
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (!c.m_Done && c.m_YieldFrame < frameCount && Ready(c)) { Resume(c); }
			}
			// This stub never sends LateUpdate or FixedUpdate and runs no physics step, unlike
			// Unity, which calls both messages every frame on running behaviours.
			Animation.Tick(dt);
			s_InEndOfFrame = true;
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (!c.m_Done && c.m_Wait is WaitForEndOfFrame) { Resume(c); }
			}
			s_InEndOfFrame = false;
			s_Coroutines.RemoveAll(c => c.m_Done);
			foreach (Object o in s_DestroyQueue.ToArray()) { DestroyNow(o); }
			s_DestroyQueue.Clear();
		}

		/// <summary>Runs an action on the main thread at the start of the next frame.</summary>
		public static void Post(Action action)
		{
			lock (s_MainThread) { s_MainThread.Enqueue(action); }
		}

		/// <summary>Sends OnApplicationQuit to every behaviour, as the engine does when the player quits.</summary>
		public static void Quit()
		{
			foreach (Behaviour b in s_Behaviours.ToArray()) { Call(b, "OnApplicationQuit", null, false); }
		}

		private static IEnumerable<GameObject> RootObjects()
		{
			foreach (Transform t in s_Roots.ToArray()) { yield return t.gameObject; }
		}

		public static IEnumerable<GameObject> AllObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (Transform t in s_Roots) { Collect(t, list); }
			return list;
		}

		private static void Collect(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform c in t.m_Children) { Collect(c, list); }
		}

		/// <summary>True when the object's hierarchy path ends with the "A/B" path.</summary>
		internal static bool PathEndsWith(Transform t, string path)
		{
			string[] parts = path.Split('/');
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.name != parts[i]) { return false; }
				t = t.parent;
			}
			return true;
		}

		internal static void AddRoot(Transform t) { s_Roots.Add(t); }
		internal static void RemoveRoot(Transform t) { s_Roots.Remove(t); }
		internal static void Register(Component c) { if (c is Behaviour) { s_Behaviours.Add((Behaviour)c); } }

		private static bool IsRunning(Behaviour b) { return b.m_Enabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy; }

		/// <summary>Applies a change of activeInHierarchy to an object and its descendants that are active themselves.</summary>
		internal static void ApplyActive(GameObject go, bool active)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (active) { Activate(c); } else { Deactivate(c, true); }
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				if (child.gameObject.m_ActiveSelf) { ApplyActive(child.gameObject, active); }
			}
		}

		/// <summary>Awake once, then OnEnable when enabled.</summary>
		internal static void Activate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || s_Loading || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) { return; }
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				Call(b, "Awake", null, false);
			}
			if (b.m_Enabled && !b.m_EnableCalled && b.m_GameObject.activeInHierarchy)
			{
				b.m_EnableCalled = true;
				Call(b, "OnEnable", null, false);
			}
		}

		/// <summary>OnDisable; deactivating the object also stops its coroutines.</summary>
		internal static void Deactivate(Component c, bool objectInactive)
		{
			Behaviour b = c as Behaviour;
			if (b == null) { return; }
			if (b.m_EnableCalled)
			{
				b.m_EnableCalled = false;
				Call(b, "OnDisable", null, false);
			}
			if (objectInactive && b is MonoBehaviour) { StopCoroutines((MonoBehaviour)b); }
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !s_DestroyQueue.Contains(obj)) { s_DestroyQueue.Add(obj); }
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) { return; }
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_Children.ToArray()) { DestroyNow(child.gameObject); }
				foreach (Component c in go.m_Components.ToArray()) { DestroyNow(c); }
				if (go.transform.m_Parent == null) { s_Roots.Remove(go.transform); } else { go.transform.m_Parent.m_Children.Remove(go.transform); }
				go.m_Destroyed = true;
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				Deactivate(comp, true);
				if (comp is Behaviour && ((Behaviour)comp).m_Awoken) { Call(comp, "OnDestroy", null, false); }
				comp.m_GameObject.m_Components.Remove(comp);
				s_Behaviours.Remove(comp as Behaviour);
				s_Invokes.RemoveAll(i => i.Target == (object)comp);
			}
			obj.m_Destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.m_GameObject.activeInHierarchy)
			{
				// Unity reports this case as an error, while this stub writes it as a plain log
				// message; in both, the call returns null and the routine never runs.
				Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
			s_Coroutines.Add(c);
			Resume(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines)
			{
				if (c.m_Owner == (object)owner) { c.m_Done = true; }
			}
		}

		private static bool Ready(Coroutine c)
		{
			object w = c.m_Wait;
			if (w == null) { return true; }
			if (w is WaitForSeconds) { return Time.time >= c.m_ResumeTime; }
			if (w is Coroutine) { return ((Coroutine)w).m_Done; }
			if (w is WWW) { return ((WWW)w).isDone; }
			// Any other yielded value, such as a number, leaves the coroutine waiting forever
			// here, unlike Unity, which resumes it on the next frame as it does for a yielded
			// null.
			return false;
		}

		private static void Resume(Coroutine c)
		{
			bool more = false;
			Guard(() => more = c.m_Routine.MoveNext());
			if (!more || c.m_Done)
			{
				c.m_Done = true;
				return;
			}
			object w = c.m_Routine.Current;
			if (w is IEnumerator) { w = StartCoroutine(c.m_Owner, (IEnumerator)w); }
			c.m_Wait = w;
			c.m_YieldFrame = w is WaitForEndOfFrame && !s_InEndOfFrame ? frameCount - 1 : frameCount;
			if (w is WaitForSeconds) { c.m_ResumeTime = Time.time + ((WaitForSeconds)w).m_Seconds; }
		}

		internal static void Invoke(MonoBehaviour target, string method, float delay)
		{
			s_Invokes.Add(new InvokeCall { Target = target, Method = method, Time = Time.time + delay });
		}

		/// <summary>Sends a message to every behaviour of the object; a method without a parameter is called without the value.</summary>
		internal static void SendMessage(GameObject go, string method, object value, bool hasValue)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c is Behaviour && FindMethod(c.GetType(), method, -1) != null)
				{
					received = true;
					Call(c, method, value, hasValue);
				}
			}
			// Unity logs a missing receiver as an error when SendMessage is called without
			// options, while this stub writes a plain log message.
			if (!received) { Debug.Log("SendMessage " + method + " has no receiver!"); }
		}

		/// <summary>Calls a method by name, of any accessibility, found on the type or its bases.</summary>
		internal static object Call(Component target, string method, object value, bool hasValue)
		{
			MethodInfo m = FindMethod(target.GetType(), method, -1);
			if (m == null) { return null; }
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { hasValue ? value : null };
			object result = null;
			Guard(() => result = m.Invoke(target, args));
			return result;
		}

		/// <summary>The most derived method of that name; argCount -1 prefers one parameter, then none.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + "." + name + "/" + argCount;
			MethodInfo found;
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue(key, out found)) { return found; }
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.GetParameters().Length;
					if (m.Name == name && (argCount == -1 ? n <= 1 : n == argCount) && (found == null || n > found.GetParameters().Length)) { found = m; }
				}
			}
			lock (s_Methods) { s_Methods[key] = found; }
			return found;
		}

		/// <summary>Runs script code; an exception is logged and kept, not thrown, as the engine does.</summary>
		internal static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null) { e = e.InnerException; }
				Errors.Add(e);
				Console.Error.WriteLine("Exception: " + e);
			}
		}
	}
}
