// A small working replacement for the iTween tween library: move, scale, value, punch and shake tweens driven by Update.
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>One running tween; each call adds one of these components to the tweened object.</summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInSine, linear, easeOutBounce, easeOutBack, easeOutElastic, easeOutExpo }

	public enum LoopType { none, pingPong }

	private enum Kind { Move, Scale, Value, Punch, Shake }

	/// <summary>Slack on the end time, so that frame steps summing to the time end the tween on that frame.</summary>
	private const float k_Epsilon = 1e-4f;

	private Kind m_Kind;
	private Hashtable m_Args;
	private float m_Delay;
	private float m_Time;
	private EaseType m_Ease;
	private LoopType m_Loop;
	private bool m_Local;
	private float m_Clock;
	private bool m_Begun;
	private bool m_Forward = true;
	private bool m_Done;
	private Vector3 m_From;
	private Vector3 m_To;
	private Vector3[] m_Path;
	private object m_Value;

	/// <summary>Makes a table of key, value pairs.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) { table[args[i]] = args[i + 1]; }
		return table;
	}

	/// <summary>Moves to "position", to "x"/"y", or along "path"; "islocal" picks the local position.</summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }

	/// <summary>Scales the local scale to "scale" or to "x"/"y".</summary>
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }

	/// <summary>Runs a float or a Color from "from" to "to", reporting it through "onupdate".</summary>
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }

	/// <summary>Swings the local scale around its start by "amount", settling back on the start.</summary>
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.Punch); }

	/// <summary>Jitters the position within "amount" around its start, fading out and settling back on the start.</summary>
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake); }

	/// <summary>Stops every tween in the scene, without callbacks.</summary>
	public static void Stop()
	{
		foreach (GameObject go in Engine.AllObjects()) { Stop(go); }
	}

	/// <summary>Stops the tweens on that object (not on its children), without callbacks.</summary>
	public static void Stop(GameObject target)
	{
		if (target == null) { return; }
		foreach (iTween tween in target.GetComponentsInChildren<iTween>())
		{
			if (tween.gameObject != target) { continue; }
			tween.m_Done = true;
			Destroy(tween);
		}
	}

	private static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_Kind = kind;
		tween.m_Args = args;
		tween.m_Delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		tween.m_Time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.m_Ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		tween.m_Loop = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
		tween.m_Local = args.Contains("islocal") && (bool)args["islocal"];
	}

	private void Update()
	{
		if (m_Done) { return; }
		m_Clock += Time.deltaTime;
		if (!m_Begun)
		{
			if (m_Clock < m_Delay - k_Epsilon) { return; }
			m_Clock = Math.Max(0f, m_Clock - m_Delay);
			m_Begun = true;
			Begin();
			Fire("onstart", Current());
		}
		if (m_Clock < m_Time - k_Epsilon)
		{
			float t = m_Clock / m_Time;
			Apply(m_Forward ? t : 1f - t, false);
			if (m_Kind == Kind.Value) { Fire("onupdate", Current()); }
			return;
		}
		Apply(m_Forward ? 1f : 0f, true);
		object value = Current();
		if (m_Kind == Kind.Value) { Fire("onupdate", value); }
		if (m_Done) { return; }
		if (m_Loop == LoopType.none)
		{
			m_Done = true;
			Destroy(this);
		}
		else
		{
			m_Clock = m_Time > 0f ? Math.Max(0f, m_Clock - m_Time) : 0f;
			if (m_Loop == LoopType.pingPong) { m_Forward = !m_Forward; }
		}
		Fire("oncomplete", value);
	}

	/// <summary>Takes the start values once the delay is over, and works out the end values.</summary>
	private void Begin()
	{
		if (m_Kind == Kind.Value) { return; }
		m_From = m_Kind == Kind.Scale || m_Kind == Kind.Punch ? transform.localScale : Position;
		m_To = m_From;
		if (m_Kind == Kind.Punch || m_Kind == Kind.Shake)
		{
			m_To = m_Args.Contains("amount") ? (Vector3)m_Args["amount"] : Vector3.zero;
			return;
		}
		Vector3[] path = m_Args["path"] as Vector3[];
		if (m_Kind == Kind.Move && path != null && path.Length > 0)
		{
			m_Path = new Vector3[path.Length + 1];
			m_Path[0] = m_From;
			Array.Copy(path, 0, m_Path, 1, path.Length);
			m_To = path[path.Length - 1];
			return;
		}
		string key = m_Kind == Kind.Move ? "position" : "scale";
		if (m_Args.Contains(key)) { m_To = (Vector3)m_Args[key]; }
		if (m_Args.Contains("x")) { m_To.x = Convert.ToSingle(m_Args["x"]); }
		if (m_Args.Contains("y")) { m_To.y = Convert.ToSingle(m_Args["y"]); }
	}

	/// <summary>Sets the tweened property for the linear progress p; at an end (exact) it sets the exact end value.</summary>
	private void Apply(float p, bool exact)
	{
		float e = exact ? p : Ease(m_Ease, p);
		switch (m_Kind)
		{
			case Kind.Move:
				Position = exact ? (p >= 1f ? m_To : m_From) : m_Path != null ? PathPoint(e) : Lerp(m_From, m_To, e);
				break;
			case Kind.Scale:
				transform.localScale = exact ? (p >= 1f ? m_To : m_From) : Lerp(m_From, m_To, e);
				break;
			case Kind.Punch:
				float swing = (float)Math.Sin(m_Clock / m_Time * Math.PI * 4.0);
				transform.localScale = exact ? m_From : m_From + m_To * (swing * (1f - m_Clock / m_Time));
				break;
			case Kind.Shake:
				float fade = 1f - m_Clock / m_Time;
				Vector3 a = m_To * fade;
				Position = exact ? m_From : m_From + new Vector3(Random.Range(-a.x, a.x), Random.Range(-a.y, a.y), Random.Range(-a.z, a.z));
				break;
			case Kind.Value:
				m_Value = LerpValue(m_Args["from"], m_Args["to"], e);
				break;
		}
	}

	/// <summary>The value handed to callbacks: the tweened position or scale, or the ValueTo value.</summary>
	private object Current()
	{
		if (m_Kind == Kind.Value) { return m_Value ?? LerpValue(m_Args["from"], m_Args["to"], 0f); }
		return m_Kind == Kind.Scale || m_Kind == Kind.Punch ? transform.localScale : Position;
	}

	private Vector3 Position
	{
		get { return m_Local ? transform.localPosition : transform.position; }
		set { if (m_Local) { transform.localPosition = value; } else { transform.position = value; } }
	}

	/// <summary>Point at eased progress p along the path, each segment taking an equal share.</summary>
	private Vector3 PathPoint(float p)
	{
		int segments = m_Path.Length - 1;
		float f = p * segments;
		int i = Math.Max(0, Math.Min(segments - 1, (int)Math.Floor(f)));
		return Lerp(m_Path[i], m_Path[i + 1], f - i);
	}

	private static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

	/// <summary>Float or Color between from and to, exactly an end at t 0 or 1.</summary>
	private static object LerpValue(object from, object to, float t)
	{
		if (from is Color)
		{
			Color a = (Color)from;
			Color b = (Color)to;
			if (t == 0f || t == 1f) { return t == 0f ? a : b; }
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		float x = Convert.ToSingle(from);
		if (t == 0f || t == 1f) { return t == 0f ? x : Convert.ToSingle(to); }
		return x + (Convert.ToSingle(to) - x) * t;
	}

	/// <summary>Calls a callback: a delegate gets the value, a string is sent as a message to the "...target" object or this one.</summary>
	private void Fire(string key, object value)
	{
		object callback = m_Args[key];
		Delegate d = callback as Delegate;
		if (d != null)
		{
			if (d.Method.GetParameters().Length == 0) { d.DynamicInvoke(); } else { d.DynamicInvoke(value); }
			return;
		}
		string method = callback as string;
		if (method == null) { return; }
		GameObject target = m_Args[key + "target"] as GameObject;
		(target != null ? target : gameObject).SendMessage(method);
	}

	/// <summary>Maps 0..1 to 0..1 along the curve; easeOutBack and easeOutElastic overshoot.</summary>
	private static float Ease(EaseType type, float t)
	{
		if (t <= 0f) { return 0f; }
		if (t >= 1f) { return 1f; }
		switch (type)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2.0);
			case EaseType.linear: return t;
			case EaseType.easeOutBounce: return Bounce(t);
			case EaseType.easeOutBack: return 1f + 2.70158f * (t - 1f) * (t - 1f) * (t - 1f) + 1.70158f * (t - 1f) * (t - 1f);
			case EaseType.easeOutElastic: return (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t * 10.0 - 0.75) * (2.0 * Math.PI / 3.0)) + 1.0);
			default: return 1f - (float)Math.Pow(2.0, -10.0 * t);
		}
	}

	private static float Bounce(float t)
	{
		const float n = 7.5625f;
		const float d = 2.75f;
		if (t < 1f / d) { return n * t * t; }
		if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}
}
