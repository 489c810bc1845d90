// Stand-in for UnityEngine.ParticleSystem: plays for its duration, then stops.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		float m_Elapsed;

		// Seconds one play lasts (host-set; Unity's default is 5).
		public float duration { get; set; } = 5f;
		public bool isPlaying { get; private set; }

		// A system already playing keeps its time.
		public void Play()
		{
			if (isPlaying) return;
			isPlaying = true;
			m_Elapsed = 0f;
		}
		public void Stop() { isPlaying = false; }

		internal override void EngineUpdate()
		{
			if (!isPlaying) return;
			m_Elapsed += Time.deltaTime;
			if (m_Elapsed >= duration) isPlaying = false;
		}
	}
}
