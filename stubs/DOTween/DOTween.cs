// Stand-in for DOTween (DG.Tweening): value and shake tweens that interpolate every frame, with loops.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
	/// <summary>
	/// Incremental plays like Restart in this stub, unlike DOTween, where each Incremental loop
	/// starts from the previous loop's end value.
	/// </summary>
	public enum LoopType { Restart, Yoyo, Incremental }

	public abstract class Tween
	{
		internal float duration, position;
		internal int loops = 1, completedLoops;
		internal LoopType loopType;
		internal bool active = true;
		protected abstract void Apply(float t);

		internal bool Advance(float dt)
		{
			if (!active) return false;
			position += dt;
			while (duration > 0 && position >= duration && (loops < 0 || completedLoops < loops - 1)) { position -= duration; completedLoops++; }
			bool done = loops >= 0 && completedLoops >= loops - 1 && (duration <= 0 || position >= duration);
			float t = done || duration <= 0 ? 1 : position / duration;
			Apply(loopType == LoopType.Yoyo && completedLoops % 2 == 1 ? 1 - t : t);
			if (!done) return true;
			active = false;
			return false;
		}
	}

	public class Tweener : Tween
	{
		readonly Action<float> _apply;
		internal Tweener(float duration, Action<float> apply) { this.duration = duration; _apply = apply; }
		protected override void Apply(float t) => _apply(t);
	}

	public static class DOTween
	{
		static readonly List<Tween> s_tweens = new List<Tween>();
		static DOTweenComponent s_component;

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
			=> Add(new Tweener(duration, t => { float e = t * (2 - t); setter(startValue + (endValue - startValue) * e); }));

		public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
		{
			Vector3 origin = getter();
			int count = Math.Max(2, (int)(vibrato * duration));
			var points = new Vector3[count + 1];
			var random = new System.Random();
			float spread = Mathf.Clamp01(randomness / 180f);
			for (int i = 0; i < count; i++)
			{
				float fade = fadeOut ? 1f - (float)i / count : 1f;
				float sign = i % 2 == 0 ? 1 : -1;
				Vector3 dir = new Vector3(sign + (float)(random.NextDouble() * 2 - 1) * spread, sign * ((float)random.NextDouble() * 2 - 1), sign * ((float)random.NextDouble() * 2 - 1) * spread);
				points[i] = new Vector3(dir.x * strength.x, dir.y * strength.y, dir.z * strength.z) * fade;
			}
			points[count] = Vector3.zero;
			return Add(new Tweener(duration, t =>
			{
				float f = t * (count + 1);
				int i = Math.Min((int)f, count);
				Vector3 from = i == 0 ? Vector3.zero : points[i - 1];
				setter(origin + Vector3.Lerp(from, points[i], f - i));
			}));
		}

		static Tweener Add(Tweener tween)
		{
			if (s_component == null)
			{
				var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
				Object.DontDestroyOnLoad(go);
				s_component = go.AddComponent<DOTweenComponent>();
			}
			s_tweens.Add(tween);
			return tween;
		}

		internal static void Update(float dt)
		{
			foreach (var tween in s_tweens.ToArray()) if (!tween.Advance(dt)) s_tweens.Remove(tween);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
	}

	public class DOTweenComponent : MonoBehaviour
	{
		void Update() => DOTween.Update(Time.deltaTime);
	}
}
