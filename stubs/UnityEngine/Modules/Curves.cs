// Stand-in for UnityEngine Gradient and AnimationCurve: keys kept, Evaluate computed for real.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum GradientMode { Blend, Fixed }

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
		public GradientMode mode = GradientMode.Blend;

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

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		float Blend(int count, Func<int, float> time, Func<int, float> value, float t)
		{
			if (count == 0) return 1;
			if (t <= time(0)) return value(0);
			for (int i = 1; i < count; i++)
			{
				if (t > time(i)) continue;
				if (mode == GradientMode.Fixed) return value(i);
				float span = time(i) - time(i - 1);
				float f = span <= 0 ? 1 : (t - time(i - 1)) / span;
				return value(i - 1) + (value(i) - value(i - 1)) * f;
			}
			return value(count - 1);
		}

		public Color Evaluate(float time)
		{
			var c = _colorKeys;
			return new Color(
				Blend(c.Length, i => c[i].time, i => c[i].color.r, time),
				Blend(c.Length, i => c[i].time, i => c[i].color.g, time),
				Blend(c.Length, i => c[i].time, i => c[i].color.b, time),
				Blend(_alphaKeys.Length, i => _alphaKeys[i].time, i => _alphaKeys[i].alpha, time));
		}
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0, 0) { }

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

		public int AddKey(float time, float value)
		{
			keys = _keys.Append(new Keyframe(time, value)).ToArray();
			return Array.FindIndex(_keys, k => k.time == time);
		}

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
			float slope = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
	}
}
