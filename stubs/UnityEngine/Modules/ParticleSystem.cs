// Stand-in for UnityEngine.ParticleSystem: modules as value holders, play state over Time, particles kept as set (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemCustomData { Custom1, Custom2 }
	public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float remainingLifetime;
			public Color32 startColor;
		}

		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode;
			public Gradient gradient;
			public MinMaxGradient(Gradient gradient) : this() { this.gradient = gradient; mode = ParticleSystemGradientMode.Gradient; }
			public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
		}

		[Serializable]
		public class MainModule
		{
			public float duration = 5;
			public bool loop = true;
			public bool playOnAwake = true;
			public int maxParticles = 1000;
			public float simulationSpeed = 1;
		}

		[Serializable]
		public class ColorOverLifetimeModule
		{
			public MinMaxGradient color = new Gradient();
		}

		readonly List<Particle> _particles = new List<Particle>();
		readonly Dictionary<ParticleSystemCustomData, List<Vector4>> _custom = new Dictionary<ParticleSystemCustomData, List<Vector4>>();
		float _started = -1;

		public MainModule main { get; } = new MainModule();
		public ColorOverLifetimeModule colorOverLifetime { get; } = new ColorOverLifetimeModule();

		/// <summary>
		/// Keeps growing past duration while looping, whereas Unity's playback time wraps back
		/// within duration.
		/// </summary>
		public float time => _started < 0 ? 0 : (Time.time - _started) * main.simulationSpeed;
		public bool isPlaying => _started >= 0 && (main.loop || time < main.duration);

		void OnEnable()
		{
			if (main.playOnAwake) Play(false);
		}

		void OnDisable() => Stop(false);

		ParticleSystem[] Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

		/// <summary>
		/// Only records a start time from Time.time; unlike Unity, nothing is emitted or simulated,
		/// so only SetParticles fills the list and stored particles never move or age.
		/// </summary>
		public void Play(bool withChildren = true)
		{
			foreach (var system in Tree(withChildren))
				if (!system.isPlaying) system._started = Time.time;
		}

		public void Stop(bool withChildren = true)
		{
			foreach (var system in Tree(withChildren)) system._started = -1;
		}

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			_particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) _particles.Add(particles[i]);
		}

		public void GetCustomParticleData(List<Vector4> customData, ParticleSystemCustomData streamIndex)
		{
			customData.Clear();
			_custom.TryGetValue(streamIndex, out var stored);
			for (int i = 0; i < _particles.Count; i++) customData.Add(stored != null && i < stored.Count ? stored[i] : Vector4.zero);
		}

		public void SetCustomParticleData(List<Vector4> customData, ParticleSystemCustomData streamIndex) => _custom[streamIndex] = new List<Vector4>(customData);
	}
}
