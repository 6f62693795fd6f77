/*
 * Holds the per-play state of one music track: its start and end, fade durations and fade volume,
 * plus current volume, target volume and fade speed for each layer. The per-layer arrays are sized
 * by `MusicSystem.LAYER_COUNT`. `DebugString` formats all of it on one line for logging.
 */
using UnityEngine;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Util;

namespace Quantum.Retimed.Assets
{
    [System.Serializable]
    public class MusicTrackInstance
    {
        public MusicTrack TrackSettings;

        public float Start;

        public float End;

        public float FadeInDuration;

        public float FadeOutDuration;

        public float FadeVolume;

        public float[] LayerVolumes = new float[MusicSystem.LAYER_COUNT];

        public float[] TargetLayerVolumes = new float[MusicSystem.LAYER_COUNT];

        public float[] LayerFadedSpeed = new float[MusicSystem.LAYER_COUNT];

        /// <summary>
        /// Every layer starts with volume, target and speed at 1, so a new instance plays all
        /// layers at full level until something lowers the targets.
        /// </summary>
        public MusicTrackInstance()
        {
            for (int i = 0; i < MusicSystem.LAYER_COUNT; i++)
            {
                LayerVolumes[i] = 1;
                TargetLayerVolumes[i] = 1;
                LayerFadedSpeed[i] = 1;
            }
        }

        public string DebugString()
        {
            // Reads `TrackSettings.name`, so `TrackSettings` must be assigned before this is
            // called.
            return $"TrackInstance {TrackSettings.name} start {Start} end {End} fadeIn {FadeInDuration} "
                + $"fadeOut {FadeOutDuration} volume {FadeVolume} layerVolumes {LayerVolumes.ToDebugString()} "
                + $"targetLayerVolumes {TargetLayerVolumes.ToDebugString()} layerFadeSpeed {LayerFadedSpeed.ToDebugString()}";
        }
    }
}
