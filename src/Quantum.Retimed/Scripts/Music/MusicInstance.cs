/*
 * Keeps a music clock that runs alongside the audio DSP clock but can be set to any value: only an
 * offset to `AudioSettings.dspTime` is stored, so reading it always follows DSP time exactly. It
 * also holds the track and sample instances of the music being played.
 */
using Quantum.Retimed.Util;
using System.Collections.Generic;
using UnityEngine;


namespace Quantum.Retimed.Assets
{
	[System.Serializable]
	public class MusicSampleInstance
	{
		public int LayerID;
		public MusicTrackInstance Track;
		public AudioSource Source;
		public float Volume;
		public double TrackStart;
		public double TrackEnd;
	}

	public class MusicInstance
	{
		public double TimeOffset;
		public double PauseStart;

		/// <summary>
		/// Use this instead of AudioSettings.dspTime for perfect music synch!
		/// </summary>
		public double CurrentScheduleTime
		{
			set
			{
				PauseStart = UnityEngine.AudioSettings.dspTime;
				// Only the difference to DSP time is kept. For example, setting 10 at dspTime 4
				// stores an offset of 6, so a read at dspTime 5 returns 11.
				TimeOffset = value - UnityEngine.AudioSettings.dspTime;
			}
			get
			{
				return UnityEngine.AudioSettings.dspTime + TimeOffset;
			}
		}

		public double ScheduleTimeToEngineTime(double scheduleTime)
		{
			// Undoes the offset. With an offset of 6, schedule time 12 maps to DSP time 12 - (dsp
			// + 6) + dsp = 6, which is the value needed to schedule audio on Unity's clock.
			return scheduleTime - CurrentScheduleTime + UnityEngine.AudioSettings.dspTime;
		}

		public List<MusicTrackInstance> Tracks = new List<MusicTrackInstance>();
		public List<MusicSampleInstance> Samples = new List<MusicSampleInstance>();

	}
}
