// Stands in for the Unity engine: ParticleSystem. It keeps its settings; nothing is simulated, so it never holds a particle.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool loop { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public int maxParticles { get; set; } = 1000;
		public Color startColor { get; set; } = Color.white;
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;

		public bool isPlaying => false;
		public bool IsAlive() => false;

		public void Play(bool withChildren = true) { }
		public void Stop(bool withChildren = true) { }
	}
}
