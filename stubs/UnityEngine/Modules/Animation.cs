// Stand-in for UnityEngine animation holders: Animator, legacy Animation, AnimationState, AnimationClip.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object { }

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float time;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;

		public AnimationState this[string name]
		{
			get
			{
				if (!_states.TryGetValue(name, out var state))
					_states[name] = state = new AnimationState { name = name, clip = clip != null && clip.name == name ? clip : null };
				return state;
			}
		}
	}

	public class Animator : Behaviour
	{
		/// <summary>
		/// Does nothing in this stub; in Unity it sets the trigger parameter on the animator
		/// controller.
		/// </summary>
		public void SetTrigger(string name) { }
	}
}
