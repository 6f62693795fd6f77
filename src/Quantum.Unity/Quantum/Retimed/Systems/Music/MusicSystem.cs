/*
 * Schedules layered music on the audio DSP clock and blends it each frame. A MusicInstance holds
 * the shared state: a list of track instances, each with a start, end, fade durations and
 * per-layer volumes, and a list of samples, each a pooled AudioSource playing one layer clip of
 * one track. SwitchMusic and AppendMusic cut or extend the timeline and queue sources with
 * PlayScheduled, while Stop shortens or clears it. CalculateValues then fades layers and derives
 * each sample's volume, ApplyValues writes those volumes to the sources, and
 * RemoveTracksAndSamplesWithinRange drops finished tracks and returns their sources to the pool.
 */
using UnityEngine;
using MS.ECS;
using Quantum.Retimed.Assets;
using MS.Extensions;


public static class MusicSystem
{
    /// <summary>
    /// Minimum lead time in seconds for a switch; a smaller delay is raised to this, so new sources
    /// start at least this far after the current schedule time.
    /// </summary>
    public const double MUSIC_DELAY_MARGINE = 0.2;

    public const double MUSIC_SCHEDULE_MARGINE = 5;

    /// <summary>
    /// Number of layer slots processed per track; SetLayerID and FadeToLayerID leave slot 0
    /// unchanged.
    /// </summary>
    public const int LAYER_COUNT = 5;

    public const bool MuteMusic = false;

    public static void EntireUpdate(MusicInstance music)
    {
        // Values must be calculated before they are applied, since ApplyValues only copies each
        // sample's stored Volume to its source.
        CalculateValues(music);
        ApplyValues(music);
    }

    public static void CalculateValues(MusicInstance music)
    {
        // Schedule time is narrowed to float because track Start and End are stored as floats.
        var currentTime = (float)music.CurrentScheduleTime;
        // Drops tracks that ended at least two seconds ago, together with their samples, and stops
        // and pools those sources; at time 50 a track ending at 47.5 is removed and one ending at
        // 48.5 stays.
        RemoveTracksAndSamplesWithinRange(music, double.NegativeInfinity, currentTime - 2);

        var deltaTime = Time.deltaTime;

        for (var trackIndex = 0; trackIndex < music.Tracks.Count; trackIndex++)
        {
            var track = music.Tracks[trackIndex];

            for (var layerID = 0; layerID < LAYER_COUNT; layerID++)
            {
                // Each layer volume steps toward its target at LayerFadedSpeed units per second
                // without overshooting; speed 2 with a 0.1 s frame moves 0 toward 1 by 0.2.
                track.LayerVolumes[layerID] = Mathf.MoveTowards(track.LayerVolumes[layerID], track.TargetLayerVolumes[layerID], track.LayerFadedSpeed[layerID] * deltaTime);
            }

            // Fade volume comes from where the current time sits against the fade-in window (Start
            // to Start + FadeInDuration) and the fade-out window (End - FadeOutDuration to End).
            track.FadeVolume = MathUtil.RampLerp(track.Start, track.Start + track.FadeInDuration, track.End - track.FadeOutDuration, track.End, currentTime);
        }

        for (var sampleIndex = 0; sampleIndex < music.Samples.Count; sampleIndex++)
        {
            var sample = music.Samples[sampleIndex];
            var track = sample.Track;
            // Final volume multiplies track volume, the sample's layer volume and the track fade,
            // so 0.8 × 1 × 0.5 gives 0.4.
            sample.Volume = track.TrackSettings.Volume * track.LayerVolumes[sample.LayerID] * track.FadeVolume;
        }
    }

    public static void ApplyValues(MusicInstance music)
    {
        for (var sampleIndex = 0; sampleIndex < music.Samples.Count; sampleIndex++)
        {
            var sample = music.Samples[sampleIndex];
            sample.Source.volume = sample.Volume;
        }
    }

    public static void Pause(MusicInstance music)
    {
        // Records the DSP time at which the pause began, so UnPause can measure how long playback
        // was halted.
        music.PauseStart = UnityEngine.AudioSettings.dspTime;

        for (var sampleIndex = 0; sampleIndex < music.Samples.Count; sampleIndex++)
        {
            music.Samples[sampleIndex].Source.Pause();
        }
    }

    public static void UnPause(MusicInstance music, bool isReplay)
    {
        // Subtracts the pause length from TimeOffset; pausing at DSP 10.0 and resuming at 12.5
        // changes the offset by -2.5.
        music.TimeOffset += music.PauseStart - UnityEngine.AudioSettings.dspTime;

        for (var sampleIndex = 0; sampleIndex < music.Samples.Count; sampleIndex++)
        {
            music.Samples[sampleIndex].Source.UnPause();
        }
    }

    public static MusicTrackInstance SwitchMusic(MusicInstance music, MusicTrack trackSettings)
    {
        return SwitchMusic(music, trackSettings, 0, 0, 0, false);
    }

    /// <summary>
    /// Starts trackSettings after delay seconds, removing everything scheduled from that moment on
    /// and fading the previous track out. If the same track is still playing at that moment and
    /// forceSwitch is false, the running instance is kept and only its end is updated.
    /// </summary>
    public static MusicTrackInstance SwitchMusic(MusicInstance music, MusicTrack trackSettings, float fadeOutDuration, float fadeInDuration, double delay, bool forceSwitch = false)
    {
        // A delay below the margin is raised to it, so 0 becomes 0.2.
        delay = delay < MUSIC_DELAY_MARGINE ? MUSIC_DELAY_MARGINE : delay;
        var scheduledStartTime = music.CurrentScheduleTime + delay;
        // Looping tracks never end; other tracks end after their longest layer clip, so a start of
        // 12.2 with layers of 30 and 32 s gives an end of 44.2.
        var scheduledEndTime = trackSettings.Loop ? float.PositiveInfinity : (float)(scheduledStartTime + GetLayeredClipLength(trackSettings.Layers));

        // Clears every track and sample scheduled to start at or after the new start, so music
        // queued there is replaced rather than overlapped.
        RemoveTracksAndSamplesWithinRange(music, scheduledStartTime, double.PositiveInfinity);
        var lastTrack = ListUtil.LastOrDefault(music.Tracks);

        // A new instance is created when nothing is playing, when the track differs, when the
        // previous run of the same track ends before the new start, or when the switch is forced.
        if (lastTrack == null || lastTrack.TrackSettings != trackSettings || lastTrack.End < scheduledStartTime || forceSwitch)
        {
            // fade out the last track
            if (lastTrack != null && lastTrack.End > (float)scheduledStartTime + fadeOutDuration)
            {
                // The previous track now ends fadeOutDuration after the new start and fades out
                // over that span; a track that already ends sooner keeps its own end.
                lastTrack.End = (float)scheduledStartTime + fadeOutDuration;
                lastTrack.FadeOutDuration = fadeOutDuration;
            }

            // enque new track
            var track = new MusicTrackInstance
            {
                TrackSettings = trackSettings,
                Start = (float)scheduledStartTime,
                End = scheduledEndTime,
                FadeInDuration = fadeInDuration,
                FadeOutDuration = 0,
                FadeVolume = 0
            };

            music.Tracks.Add(track);
            // Each non-null layer gets its own source, and all of them are scheduled for the same
            // start so the layers stay aligned.
            EnqueLayeredClip(music, trackSettings, track, scheduledStartTime);
            return track;
        }
        else if (lastTrack.TrackSettings == trackSettings && lastTrack.End >= scheduledStartTime)
        {
            // The same track is still running at the new start, so it is extended to the new end
            // instead of restarted.
            lastTrack.End = scheduledEndTime;
            return lastTrack;
        }
        return null;
    }

    public static MusicTrackInstance AppendMusic(MusicInstance music, MusicTrack trackSettings)
    {
        return AppendMusic(music, trackSettings, 0, 0, 0, false);
    }

    public static MusicTrackInstance AppendMusic(MusicInstance music, MusicTrack trackSettings, float fadeOutDuration, float fadeInDuration, double delay, bool forceSwitch = false)
    {
        var lastTrack = ListUtil.LastOrDefault(music.Tracks);
        // A finite end adds the remaining time to delay: a last end of 30 at schedule time 20 with
        // delay 0 gives 10. A looping last track has an infinite end, so the call then acts like a
        // plain switch.
        if (lastTrack != null && !float.IsInfinity(lastTrack.End))
            delay += lastTrack.End - music.CurrentScheduleTime;
        // SwitchMusic raises any delay under MUSIC_DELAY_MARGINE, including a negative one left
        // when the last track has already ended.
        return SwitchMusic(music, trackSettings, fadeOutDuration, fadeInDuration, delay, forceSwitch);
    }

    public static void Stop(MusicInstance music)
    {
        // Stops and pools every source and empties both lists at once, with no fade.
        RemoveTracksAndSamplesWithinRange(music, double.NegativeInfinity, double.PositiveInfinity);
    }

    public static void Stop(MusicInstance music, float fadeDuration = 0, float delay = 0)
    {
        // The target end is fadeDuration plus delay after now; at now 10 with fade 2 and delay 1
        // it is 13, and the fade runs from 11 to 13.
        var scheduledEndtime = music.CurrentScheduleTime + fadeDuration + delay;
        for (var trackIndex = 0; trackIndex < music.Tracks.Count; trackIndex++)
        {
            var track = music.Tracks[trackIndex];
            // Only tracks ending later are shortened. Their sources are released afterwards by the
            // two-second cleanup in CalculateValues.
            if (track.End > scheduledEndtime)
            {
                track.FadeOutDuration = fadeDuration;
                track.End = (float)scheduledEndtime;
            }
        }
    }

    public static MusicTrackInstance GetActiveTrack(MusicInstance music)
    {
        MusicTrackInstance result = null;
        // Starting at zero means a silent track is never returned: the result is null when every
        // fade volume is 0, and the earlier track wins a tie.
        float highestFadeVolume = 0;
        for (var trackIndex = 0; trackIndex < music.Tracks.Count; trackIndex++)
        {
            var track = music.Tracks[trackIndex];
            if (track.FadeVolume > highestFadeVolume)
            {
                result = track;
                highestFadeVolume = track.FadeVolume;
            }
        }
        return result;
    }

    public static bool IsTrackPlayingOrScheduled(MusicInstance music, MusicTrack trackSettings)
    {
        var curScheduledTime = music.CurrentScheduleTime;
        for (var trackIndex = 0; trackIndex < music.Tracks.Count; trackIndex++)
        {
            var track = music.Tracks[trackIndex];
            // A track counts while its end lies after the current schedule time, so a queued track
            // whose start is still ahead also matches.
            if (track.TrackSettings == trackSettings && track.End > curScheduledTime)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Removes tracks lying wholly inside minTime to maxTime, along with samples whose TrackStart
    /// and TrackEnd both fall inside that span, and stops and pools the removed samples' sources.
    /// </summary>
    private static void RemoveTracksAndSamplesWithinRange(MusicInstance music, double minTime, double maxTime)
    {
        for (var trackIndex = 0; trackIndex < music.Tracks.Count; trackIndex++)
        {
            var track = music.Tracks[trackIndex];

            if (track.Start >= minTime && track.End <= maxTime)
            {
                for (var sampleIndex = 0; sampleIndex < music.Samples.Count; sampleIndex++)
                {
                    var sample = music.Samples[sampleIndex];
                    // Samples of a removed track get TrackEnd = maxTime - 1, which passes the end
                    // test below even if the clip would run longer; with an infinite maxTime the
                    // value stays infinite.
                    if (sample.Track == track)
                        sample.TrackEnd = maxTime - 1;
                }

                // Entries are nulled rather than removed so the loop indices stay valid; RemoveAll
                // compacts both lists afterwards.
                music.Tracks[trackIndex] = null;
            }
        }

        for (var sampleIndex = 0; sampleIndex < music.Samples.Count; sampleIndex++)
        {
            var sample = music.Samples[sampleIndex];

            // Looped samples carry a TrackEnd of double.MaxValue, so they leave only through their
            // track's marking or an infinite maxTime.
            if (sample.TrackStart >= minTime && sample.TrackEnd <= maxTime)
            {
                var source = sample.Source;
                source.Stop();
                // The source returns to the shared pool, and a later EnqueLayeredClip may obtain
                // it again.
                Game.Pool.AudioSources.Return(source);

                music.Samples[sampleIndex] = null;
            }
        }

        music.Samples.RemoveAll(s => s == null);
        music.Tracks.RemoveAll(t => t == null);
    }

    private static void EnqueLayeredClip(MusicInstance music, MusicTrack settings, MusicTrackInstance track, double scheduledStartTime)
    {
        var clips = settings.Layers;
        for (var clipIndex = 0; clipIndex < clips.Length; clipIndex++)
        {
            var clip = clips[clipIndex];
            if (clip != null)
            {
                var source = Game.Pool.AudioSources.Obtain();

                source.clip = clip;
                source.volume = 1;
                source.pitch = 1;
                source.loop = settings.Loop;
                source.outputAudioMixerGroup = Game.Assets.AudioSettings.MusicGroup;

                // The schedule time is converted to the audio engine's clock before PlayScheduled.
                double engineScheduledTime = music.ScheduleTimeToEngineTime(scheduledStartTime);
                source.PlayScheduled(engineScheduledTime);

                // LayerID is the clip's index in Layers, counting skipped null slots, so it
                // matches the track's layer volume slots.
                var sample = new MusicSampleInstance
                {
                    LayerID = clipIndex,
                    Source = source,
                    Track = track,
                    TrackStart = scheduledStartTime,
                    TrackEnd = settings.Loop ? double.MaxValue : scheduledStartTime + clip.length
                };
                music.Samples.Add(sample);
            }
        }
    }

    private static double GetLayeredClipLength(AudioClip[] layeredClip)
    {
        // Returns the longest non-null clip, or 0 for an empty or all-null array, in which case a
        // non-looping track ends at its start.
        double maxLength = 0;
        for (var clipIndex = 0; clipIndex < layeredClip.Length; clipIndex++)
        {
            var clip = layeredClip[clipIndex];
            if (clip != null && clip.length > maxLength)
                maxLength = clip.length;
        }
        return maxLength;
    }

    /// <summary>
    /// Makes layer id the only audible layer besides slot 0, instantly: both current and target
    /// volumes are set, so no fade follows. An id of 0 or outside 1–4 silences layers 1 to 4. Null
    /// passes through, so calls can be chained.
    /// </summary>
    public static MusicTrackInstance SetLayerID(this MusicTrackInstance track, int id)
    {
        if (track == null)
            return null;

        // first layer stays on
        for (var layerIndex = 1; layerIndex < LAYER_COUNT; layerIndex++)
        {
            var enableLayer = layerIndex == id ? 1 : 0;
            track.LayerVolumes[layerIndex] = enableLayer;
            track.TargetLayerVolumes[layerIndex] = enableLayer;
        }

        return track;
    }

    public static MusicTrackInstance FadeToLayerID(this MusicTrackInstance track, int id, float fadeDuration = 1f)
    {
        if (track == null)
            return null;

        // Speed is volume per second, so a full change from 0 to 1 takes fadeDuration; 0.5 s gives
        // a speed of 2.
        var fadeSpeed = 1 / fadeDuration;
        // first layer stays on
        for (var layerIndex = 1; layerIndex < LAYER_COUNT; layerIndex++)
        {
            var enableLayer = layerIndex == id ? 1 : 0;
            track.TargetLayerVolumes[layerIndex] = enableLayer;
            track.LayerFadedSpeed[layerIndex] = fadeSpeed;
        }

        return track;
    }

    public static MusicTrackInstance ActivateAllLayers(this MusicTrackInstance track)
    {
        if (track == null)
            return null;

        // Unlike the layer selectors, this also sets slot 0, and it does so without a fade.
        for (var layerIndex = 0; layerIndex < LAYER_COUNT; layerIndex++)
        {
            track.LayerVolumes[layerIndex] = 1;
            track.TargetLayerVolumes[layerIndex] = 1;
        }

        return track;
    }
}
