// Stand-in for Unity's UnityEngine.ParticleSystem: an art placeholder that keeps its playing state and a count
// of emitted particles; nothing is simulated or drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public ParticleSystem() { }

		public bool isPlaying { get; private set; }

		public int particleCount { get; private set; }

		public void Play() { isPlaying = true; }

		public void Stop() { isPlaying = false; }

		public void Emit(int count) { particleCount += count; }

		public void Clear() { particleCount = 0; }
	}
}
