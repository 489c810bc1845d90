// Stand-in for UnityEngine's AudioSource and AudioClip: playback is a clock that runs for the clip's length.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		AudioClip() { }

		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		float m_OneShotLeft;
		bool m_Playing;

		public AudioClip clip { get; set; }
		public float time { get; set; }
		public bool loop { get; set; }

		// True while the clip (or a one-shot) has not run its length since it was started.
		public bool isPlaying { get { return m_Playing || m_OneShotLeft > 0f; } }

		public void Play()
		{
			if (clip == null) return;
			if (time >= clip.length) time = 0f;
			m_Playing = true;
		}

		public void Stop() { m_Playing = false; m_OneShotLeft = 0f; time = 0f; }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null) m_OneShotLeft = Math.Max(m_OneShotLeft, clip.length);
		}

		internal override void EngineUpdate()
		{
			if (!enabled) return;
			if (m_OneShotLeft > 0f) m_OneShotLeft -= Time.deltaTime;
			if (!m_Playing) return;
			time += Time.deltaTime;
			if (clip == null || time < clip.length) return;
			if (loop) time = clip.length > 0f ? time % clip.length : 0f;
			else { m_Playing = false; time = 0f; }
		}
	}
}
