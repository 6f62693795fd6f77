// Stand-in for UnityEngine animation holders: Animator (parameters and triggers), legacy Animation, AnimationState, AnimationClip.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float time;
		public float speed = 1;
		public float length => clip != null ? clip.length : 0;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public bool isPlaying { get; private set; }

		public AnimationState this[string name]
		{
			get
			{
				if (!_states.TryGetValue(name, out var state))
					_states[name] = state = new AnimationState { name = name, clip = clip != null && clip.name == name ? clip : null };
				return state;
			}
		}

		public void AddClip(AnimationClip clip, string newName) => _states[newName] = new AnimationState { name = newName, clip = clip };

		public bool Play()
		{
			if (clip == null) return false;
			this[clip.name].time = 0;
			return isPlaying = true;
		}

		public void Stop() => isPlaying = false;
	}

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1;

		public void SetTrigger(string name) => _parameters[name] = 1;
		public void ResetTrigger(string name) => _parameters[name] = 0;
		public void SetBool(string name, bool value) => _parameters[name] = value ? 1 : 0;
		public bool GetBool(string name) => _parameters.TryGetValue(name, out var v) && v != 0;
		public void SetFloat(string name, float value) => _parameters[name] = value;
		public float GetFloat(string name) => _parameters.TryGetValue(name, out var v) ? v : 0;
	}
}
