// Stand-in for the engine's legacy animation (UnityEngine): named clips with a length and events; clips animate nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length;
		public List<AnimationEvent> events = new List<AnimationEvent>();
	}

	public class AnimationState
	{
		internal AnimationClip m_Clip;
		internal float m_Time;

		public float speed { get; set; } = 1f;
	}

	/// <summary>Plays one clip at a time; an event sends its function name to the object when its time passes.</summary>
	public class Animation : Behaviour
	{
		private static readonly List<Animation> s_Playing = new List<Animation>();

		public List<AnimationClip> clips = new List<AnimationClip>();
		public bool playAutomatically { get; set; }

		private readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
		private AnimationState m_Current;

		public bool isPlaying { get { return m_Current != null; } }

		public AnimationState this[string name] { get { return State(name); } }

		public bool Play()
		{
			return clips.Count > 0 && Play(clips[0].name);
		}

		public bool Play(string animation)
		{
			AnimationState state = State(animation);
			if (state == null) { return false; }
			state.m_Time = 0f;
			m_Current = state;
			if (!s_Playing.Contains(this)) { s_Playing.Add(this); }
			return true;
		}

		public void Stop()
		{
			m_Current = null;
			s_Playing.Remove(this);
		}

		private AnimationState State(string name)
		{
			AnimationState state;
			if (!m_States.TryGetValue(name, out state))
			{
				AnimationClip clip = clips.Find(c => c.name == name);
				if (clip == null) { return null; }
				state = new AnimationState { m_Clip = clip };
				m_States[name] = state;
			}
			return state;
		}

		internal static void Reset() { s_Playing.Clear(); }

		/// <summary>Advances the playing clips of active objects, fires their events and ends them.</summary>
		internal static void Tick(float dt)
		{
			foreach (Animation a in s_Playing.ToArray())
			{
				AnimationState s = a.m_Current;
				if (a.m_Destroyed || s == null) { s_Playing.Remove(a); continue; }
				if (!a.gameObject.activeInHierarchy) { continue; }
				float from = s.m_Time;
				s.m_Time += dt * s.speed;
				if (s.m_Time >= s.m_Clip.length) { a.Stop(); }
				foreach (AnimationEvent e in s.m_Clip.events)
				{
					if (e.time > from && e.time <= s.m_Time || from == 0f && e.time == 0f) { a.gameObject.SendMessage(e.functionName); }
				}
			}
		}
	}
}
