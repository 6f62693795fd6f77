// Stand-in for UnityEngine audio: AudioSource plays for its clip's length measured with Time, AudioClip, AudioListener, AudioSettings.dspTime, UnityEngine.Audio mixers.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; } = 44100;
		public int channels { get; private set; } = 1;
		public float length => frequency > 0 ? samples / (float) frequency : 0;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
	}

	public sealed class AudioSettings
	{
		/// <summary>
		/// The clock follows Time.unscaledTime here, whereas Unity's dspTime counts from the audio
		/// system's own sample clock.
		/// </summary>
		public static double dspTime => Time.unscaledTime;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		double _start = double.NaN, _pausedAt = double.NaN;
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool playOnAwake = true;
		public AudioMixerGroup outputAudioMixerGroup;

		static double Now => AudioSettings.dspTime;
		double Elapsed => ((double.IsNaN(_pausedAt) ? Now : _pausedAt) - _start) * Math.Abs(pitch);

		public bool isPlaying => !double.IsNaN(_start) && double.IsNaN(_pausedAt) && clip != null && (loop || Elapsed < clip.length);

		void OnEnable()
		{
			if (playOnAwake && clip != null) Play();
		}

		void OnDisable() => Stop();

		public void Play() => PlayScheduled(Now);

		public void PlayScheduled(double time)
		{
			_start = time;
			_pausedAt = double.NaN;
		}

		public void Stop() => _start = _pausedAt = double.NaN;

		public void Pause()
		{
			if (isPlaying) _pausedAt = Now;
		}

		public void UnPause()
		{
			if (double.IsNaN(_pausedAt)) return;
			_start += Now - _pausedAt;
			_pausedAt = double.NaN;
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> _values = new Dictionary<string, float>();
		/// <summary>
		/// Any name is accepted and stored, returning true, while Unity returns false when no
		/// exposed parameter has that name.
		/// </summary>
		public bool SetFloat(string name, float value) { _values[name] = value; return true; }
		public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}
}
