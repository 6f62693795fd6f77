// Stand-in for UnityEngine.ParticleSystem: modules as value holders, play state over Time, particles kept as emitted (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemCustomData { Custom1, Custom2 }
	public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
	public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float remainingLifetime;
			public float startLifetime;
			public float startSize;
			public Color32 startColor;
		}

		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constant;
			public float constantMin;
			public float constantMax;
			public AnimationCurve curve;
			public MinMaxCurve(float constant) : this() { this.constant = constantMin = constantMax = constant; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
			public float Evaluate(float time) => mode == ParticleSystemCurveMode.Curve && curve != null ? curve.Evaluate(time) : constant;
		}

		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode;
			public Color color;
			public Gradient gradient;
			public MinMaxGradient(Color color) : this() { this.color = color; mode = ParticleSystemGradientMode.Color; }
			public MinMaxGradient(Gradient gradient) : this() { this.gradient = gradient; mode = ParticleSystemGradientMode.Gradient; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
			public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
			public Color Evaluate(float time) => mode == ParticleSystemGradientMode.Gradient && gradient != null ? gradient.Evaluate(time) : color;
		}

		[Serializable]
		public class MainModule
		{
			public float duration = 5;
			public bool loop = true;
			public bool playOnAwake = true;
			public int maxParticles = 1000;
			public float simulationSpeed = 1;
			public MinMaxCurve startLifetime = 5;
			public MinMaxCurve startSpeed = 5;
			public MinMaxCurve startSize = 1;
			public MinMaxGradient startColor = Color.white;
		}

		[Serializable]
		public class EmissionModule
		{
			public bool enabled = true;
			public MinMaxCurve rateOverTime = 10;
		}

		[Serializable]
		public class ColorOverLifetimeModule
		{
			public bool enabled;
			public MinMaxGradient color = new Gradient();
		}

		readonly List<Particle> _particles = new List<Particle>();
		readonly Dictionary<ParticleSystemCustomData, List<Vector4>> _custom = new Dictionary<ParticleSystemCustomData, List<Vector4>>();
		float _started = -1, _pausedAt = -1;

		public MainModule main { get; } = new MainModule();
		public EmissionModule emission { get; } = new EmissionModule();
		public ColorOverLifetimeModule colorOverLifetime { get; } = new ColorOverLifetimeModule();

		public float time => _started < 0 ? 0 : ((_pausedAt >= 0 ? _pausedAt : Time.time) - _started) * main.simulationSpeed;
		public bool isPaused => _started >= 0 && _pausedAt >= 0;
		public bool isPlaying => _started >= 0 && _pausedAt < 0 && (main.loop || time < main.duration);
		public bool isStopped => !isPlaying && !isPaused;
		public int particleCount => _particles.Count;

		void OnEnable()
		{
			if (main.playOnAwake) Play(false);
		}

		void OnDisable() => Stop(false);

		ParticleSystem[] Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

		public void Play(bool withChildren = true)
		{
			foreach (var system in Tree(withChildren))
			{
				if (system._pausedAt >= 0) system._started += Time.time - system._pausedAt;
				else if (!system.isPlaying) system._started = Time.time;
				system._pausedAt = -1;
			}
		}

		public void Pause(bool withChildren = true)
		{
			foreach (var system in Tree(withChildren))
				if (system.isPlaying) system._pausedAt = Time.time;
		}

		public void Stop(bool withChildren = true)
		{
			foreach (var system in Tree(withChildren)) system._started = system._pausedAt = -1;
		}

		public void Clear(bool withChildren = true)
		{
			foreach (var system in Tree(withChildren)) system._particles.Clear();
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count && _particles.Count < main.maxParticles; i++)
			{
				float life = main.startLifetime.Evaluate(0);
				_particles.Add(new Particle { position = transform.position, remainingLifetime = life, startLifetime = life, startSize = main.startSize.Evaluate(0), startColor = main.startColor.Evaluate(0) });
			}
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
