// Stand-in for Unity's UnityEngine.ParticleSystem: an art placeholder that keeps its playing state and a count
// of emitted particles; nothing is simulated or drawn. A collision reach given as data (m_CollisionOffset and
// m_CollisionSize, a box in the object's space) stands for where its particles fly: while the system plays, it
// sends OnParticleCollision(other) once a frame to the scripts of its own object for each collider in the box.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// Particle systems on active scene objects.
		static readonly List<ParticleSystem> live = new List<ParticleSystem>();

		[SerializeField] Vector2 m_CollisionOffset;
		[SerializeField] Vector2 m_CollisionSize;

		public ParticleSystem() { }

		public bool isPlaying { get; private set; }

		public int particleCount { get; private set; }

		public void Play() { isPlaying = true; }

		public void Stop() { isPlaying = false; }

		public void Emit(int count) { particleCount += count; }

		public void Clear() { particleCount = 0; }

		internal override void OnEngineEnable() { if (!live.Contains(this)) live.Add(this); }
		internal override void OnEngineDisable() { live.Remove(this); }

		internal static void StepAll()
		{
			foreach (ParticleSystem ps in live.ToArray())
				if (!ps.isDestroyed && ps.isPlaying && ps.m_CollisionSize != Vector2.zero) ps.Collide();
		}

		void Collide()
		{
			Vector2[] reach = Geometry.Box(transform, m_CollisionOffset, m_CollisionSize);
			foreach (Collider2D c in Physics2D.live.ToArray())
				if (!isDestroyed && !c.isDestroyed && Geometry.Overlaps(reach, c))
					gameObject.SendMessage("OnParticleCollision", c.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

namespace UnityEngine.StandIn
{
	internal static partial class Engine
	{
		static partial void ParticleStep() { ParticleSystem.StepAll(); }
	}
}
