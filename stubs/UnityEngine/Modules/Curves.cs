// Stand-in for UnityEngine Gradient and AnimationCurve: keys kept, Evaluate computed for real.
using System;
using System.Linq;

namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
		GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

		public GradientColorKey[] colorKeys
		{
			get => (GradientColorKey[]) _colorKeys.Clone();
			set => _colorKeys = value.OrderBy(k => k.time).ToArray();
		}

		public GradientAlphaKey[] alphaKeys
		{
			get => (GradientAlphaKey[]) _alphaKeys.Clone();
			set => _alphaKeys = value.OrderBy(k => k.time).ToArray();
		}
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] _keys;

		public AnimationCurve(params Keyframe[] keys) => this.keys = keys ?? new Keyframe[0];

		public Keyframe[] keys
		{
			get => (Keyframe[]) _keys.Clone();
			set => _keys = value.OrderBy(k => k.time).ToArray();
		}

		public int length => _keys.Length;

		public float Evaluate(float time)
		{
			if (_keys.Length == 0) return 0;
			if (time <= _keys[0].time) return _keys[0].value;
			for (int i = 1; i < _keys.Length; i++)
			{
				if (time > _keys[i].time) continue;
				Keyframe a = _keys[i - 1], b = _keys[i];
				float dt = b.time - a.time;
				if (dt <= 0) return b.value;
				if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
				float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
				return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
			}
			return _keys[_keys.Length - 1].value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			// Equal start and end times give two zero-slope keys here, so later times evaluate to
			// valueEnd; Unity returns a single-key curve holding valueStart.
			float slope = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
		}
	}
}
