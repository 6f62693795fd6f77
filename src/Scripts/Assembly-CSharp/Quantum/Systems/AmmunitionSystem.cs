/*
 * Drives the view of ammunition crates from the simulation frame. For each crate it derives a
 * countdown from the respawn timer, picks the idle or opening Spine animation with a playback
 * time, and fills a countdown image. The respawn duration comes from the simulation-side
 * AmmunitionSystem. Half the opening clip's length is cached in static state on first use.
 */
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Systems;
using Spine.Unity;
using UnityEngine;

public static class AmmunitionSystem {

  /// <summary>
  /// Half the open clip's length times its Speed. The clip sits at exactly this time at the instant
  /// a crate becomes ready.
  /// </summary>
  public static float HalfOpenAnimationDuration;
  public static bool Inititated;

  public static unsafe void UpdateAmmunitionDisplay(Frame f, LocalComponents localComponents) {
    AmmunitionSettings settings = Game.Assets.AmmunitionSettings;
    FP time = f.Global->Time.Time;

    AmmunitionCrateIterator it = f.GetAllAmmunitionCrates();
    while (it.Next()) {
      AmmunitionCrate* crate = it.Current;

      RespawnableAmmunition rs = crate->RespawnableAmmunition;
      LocalRespawnableAmmunition localRs = localComponents.GetLocalRespawnableAmmunition(crate->EntityRef);
      SkeletonAnimation anim = localRs.Reference.Animation;

      // Computed from the first crate reached while Inititated is false, then reused for every
      // crate, so all crates are treated as sharing one open animation.
      if (!Inititated) {
        HalfOpenAnimationDuration = SpineUtil.GetAnimationDuration(anim, settings.OpenAnimation.Name) * settings.OpenAnimation.Speed * 0.5f;
        Inititated = true;
      }

      float timeSinceSpawn = (time - rs.PreviouseSpawnTime).AsFloat;
      FP spawnDuration = Quantum.Retimed.Systems.AmmunitionSystem.AmmunitionSpawnDuration(f);

      // Goes negative once the crate is ready. Example: a duration of 10 and 9.7 seconds since
      // spawn give 0.3.
      float countDown = (spawnDuration.AsFloat - timeSinceSpawn);
      bool isReady = rs.PreviouseSpawnTime + spawnDuration < time;

      AnimationData anAnimData = settings.OpenAnimation;
      float anTime;
      // With half = 0.5: at countdown 0.3 the open clip plays at 0.2. At countdown -0.3 (0.3 s
      // after ready) it plays at 0.8, clamped to the full clip length. Earlier than the last
      // half-duration, the idle clip plays using the time since spawn.
      if (isReady) {
        anTime = Mathf.Clamp(HalfOpenAnimationDuration - countDown, 0, HalfOpenAnimationDuration * 2);
      }
      else if (countDown < HalfOpenAnimationDuration) {
        anTime = HalfOpenAnimationDuration - countDown;
      }
      else {
        anTime = timeSinceSpawn;
        anAnimData = settings.IdleAnimation;
      }

      SpineUtil.EnsureAnimationAndSetPlaybackTime(anim, anAnimData, anTime, true);

      localRs.Reference.RespawnCountDownFill.enabled = !isReady;
      // Ceil makes the fill advance in whole-second steps. Example: countdown 3.2 with duration 10
      // gives 1 - 4/10 = 0.6.
      float fill = 1 - Mathf.Clamp01(Mathf.Ceil(countDown) / spawnDuration.AsFloat);
      localRs.Reference.RespawnCountDownFill.fillAmount = fill;
    }
  }

  public static float AmmunitionSpawnMultiplier(float time) {
    if (UserSettings.FasterAmmunitionSpawn) {
      // The initial delay is multiplied by 60 before subtracting, and partial intervals round up.
      // Example: delay 1, sequential 30, time 100 give ceil(40/30) = 2 intervals. An increase of
      // 10 then gives 1/1.2 ≈ 0.83. Before the delay has passed, the result is 1.
      int intervals = Mathf.CeilToInt((time - UserSettings.AmmunitionSpawnInitiaDelay * 60) / UserSettings.AmmunitionSpawnSequentialDelay);
      if (intervals > 0) {
        return 1 / (1 + intervals * (UserSettings.AmmunitionSpawnIncrease / 100f));
      }
    }
    return 1;
  }
}
