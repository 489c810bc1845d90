// Stand-in for UnityEngine's Animation, AnimationState, AnimationClip and Animator: clips advance with scaled time and stop at their end.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		// Stand-in for an imported clip: a name and a length in seconds.
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }

		public float length { get; private set; }
	}

	public sealed class AnimationState
	{
		internal bool playing;

		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip.length; } }
	}

	public sealed class Animation : Behaviour
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();

		// The default clip, played by Play().
		public AnimationClip clip { get; set; }

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState old = this[newName];
			if (old != null) m_States.Remove(old);
			m_States.Add(new AnimationState(clip, newName));
		}

		public AnimationState this[string name]
		{
			get { return m_States.Find(s => s.name == name); }
		}

		public bool isPlaying { get { return m_States.Exists(s => s.playing); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }

		public bool Play()
		{
			AnimationState s = clip == null ? null : m_States.Find(x => x.clip == clip);
			return s != null && Play(s.name);
		}

		// Stops the other clips; a clip already playing is not rewound.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in m_States)
				if (s != state) Stop(s);
			state.playing = true;
			return true;
		}

		/// <summary>
		/// Switches at once here; Unity fades in over 0.3 seconds by default.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }

		public void Stop() { foreach (AnimationState s in m_States) Stop(s); }

		static void Stop(AnimationState s) { s.playing = false; s.time = 0f; }

		internal override void EngineUpdate()
		{
			if (!enabled) return;
			foreach (AnimationState s in m_States)
			{
				if (!s.playing) continue;
				s.time += Time.deltaTime * s.speed;
				// Every clip stops at its end here; Unity loops clips whose wrap mode is Loop.
				if (s.time >= s.length || s.time < 0f) Stop(s);
			}
		}
	}

	/// <summary>
	/// Only stores parameters here; there is no state machine, so triggers stay set and speed
	/// changes nothing.
	/// </summary>
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		readonly HashSet<string> m_Triggers = new HashSet<string>();

		public float speed { get; set; } = 1f;

		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
		public void SetTrigger(string name) { m_Triggers.Add(name); }
	}
}
