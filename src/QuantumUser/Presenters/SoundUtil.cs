/*
 * Plays sound effects on an AudioSource, choosing a clip so that clips played within
 * MinTimeForRepeatedSound are avoided, and randomizing volume and pitch within each setting's
 * ranges. The two Play overloads use the same selection for the two setting types; the asset
 * overload also rejects null clip arrays and turns looping off. LinearToDecibel converts a linear
 * gain to decibels.
 */
using Quantum.Retimed;
using Quantum.Retimed.Util;
using UnityEngine;
using UnityEngine.Audio;

public static class SoundUtil
{
    /// <summary>
    /// A null setting is ignored, and an empty clip list is logged. A single clip is always played
    /// without touching ClipLastPlayed. With several clips, a uniformly random clip is chosen among
    /// those not played since the deadline, or among all clips when none qualify, and its play time
    /// is then recorded.
    /// </summary>
    public static void Play(SoundEffectSetting setting, AudioSource source)
    {
        if (setting == null)
        {
            return;
        }
        if (setting.clips.Count == 0)
        {
            Debug.LogErrorFormat("{0} has no clips", setting.name);
            return;
        }
        AudioClip clip = null;
        if (setting.clips.Count == 1)
        {
            clip = setting.clips[0];
        }
        else
        {
            // Created on first use and filled with negative infinity, so every clip is free the
            // first time.
            if (setting.ClipLastPlayed == null)
            {
                setting.ClipLastPlayed = new float[setting.clips.Count];
                ArrayUtil.SetAll(setting.ClipLastPlayed, float.NegativeInfinity);
            }
            int count = 0;
            float now = Time.time;
            float deadline = now - Game.Assets.AudioSettings.MinTimeForRepeatedSound;
            for (int i = 0; i < setting.ClipLastPlayed.Length; i++)
            {
                if (setting.ClipLastPlayed[i] < deadline)
                {
                    count++;
                }
            }
            int index = 0;
            if (count == 0) // we have no free sounds
            {
                index = UnityEngine.Random.Range(0, setting.clips.Count);
            }
            else // we have candidates
            {
                // Picks the rIndex-th free clip in array order. For example, with last-played
                // times [9.5, -inf, 3, 9.8], now 10 and a 1-second minimum, the deadline is 9, so
                // clips 1 and 2 are free, and rIndex 1 selects clip 2.
                int rIndex = UnityEngine.Random.Range(0, count);
                int curCount = 0;
                for (int i = 0; i < setting.ClipLastPlayed.Length; i++)
                {
                    if (setting.ClipLastPlayed[i] < deadline)
                    {
                        if (curCount == rIndex)
                        {
                            index = i;
                            break;
                        }
                        curCount++;
                    }
                }
            }
            clip = setting.clips[index];
            // Records the play time of the chosen clip, including a clip chosen when none were
            // free.
            setting.ClipLastPlayed[index] = now;
        }
        source.clip = clip;
        // Both random ranges are inclusive floats, so Min equal to Max gives a fixed volume or
        // pitch.
        source.volume = UnityEngine.Random.Range(setting.MinVolume, setting.MaxVolume);
        source.pitch = UnityEngine.Random.Range(setting.MinPitch, setting.MaxPitch);
        source.outputAudioMixerGroup = setting.Group;
        source.Play();
    }

    /// <summary>
    /// Same selection as the overload above, reading the Clips array and also checking it for null.
    /// </summary>
    public static void Play(SoundEffectAsset setting, AudioSource source)
    {
        if (setting == null)
        {
            return;
        }
        if (setting.Clips == null)
        {
            Debug.LogError(setting.name + " has null clips");
            return;
        }
        if (setting.Clips.Length == 0)
        {
            Debug.LogErrorFormat("{0} has no clips", setting.name);
            return;
        }
        AudioClip clip = null;
        if (setting.Clips.Length == 1)
        {
            clip = setting.Clips[0];
        }
        else
        {
            if (setting.ClipLastPlayed == null)
            {
                setting.ClipLastPlayed = new float[setting.Clips.Length];
                ArrayUtil.SetAll(setting.ClipLastPlayed, float.NegativeInfinity);
            }
            int count = 0;
            float now = Time.time;
            float deadline = now - Game.Assets.AudioSettings.MinTimeForRepeatedSound;
            for (int i = 0; i < setting.ClipLastPlayed.Length; i++)
            {
                if (setting.ClipLastPlayed[i] < deadline)
                {
                    count++;
                }
            }
            int index = 0;
            if (count == 0) // we have no free sounds
            {
                index = UnityEngine.Random.Range(0, setting.Clips.Length);
            }
            else // we have candidates
            {
                int rIndex = UnityEngine.Random.Range(0, count);
                int curCount = 0;
                for (int i = 0; i < setting.ClipLastPlayed.Length; i++)
                {
                    if (setting.ClipLastPlayed[i] < deadline)
                    {
                        if (curCount == rIndex)
                        {
                            index = i;
                            break;
                        }
                        curCount++;
                    }
                }
            }
            clip = setting.Clips[index];
            setting.ClipLastPlayed[index] = now;
        }
        source.clip = clip;
        source.volume = UnityEngine.Random.Range(setting.MinVolume, setting.MaxVolume);
        source.pitch = UnityEngine.Random.Range(setting.MinPitch, setting.MaxPitch);
        source.outputAudioMixerGroup = setting.Group;
        // Cleared because the source may be reused after it played a looping clip.
        source.loop = false;
        source.Play();
    }

    /// <summary>
    /// Uses 20 * log10 of the gain, so 1 gives 0 dB and 0.5 gives about -6.02 dB; a gain of exactly
    /// 0 returns -144 dB, because log10(0) is negative infinity.
    /// </summary>
    public static float LinearToDecibel(float linear)
    {
        float dB;

        if (linear != 0)
            dB = 20.0f * Mathf.Log10(linear);
        else
            dB = -144.0f;

        return dB;
    }
}
