/*
 * Fades every decoil's background and foreground sprites from opaque to transparent over the final
 * DecoilFadeDuration of its lifespan, using simulation time.
 */
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Util;
using UnityEngine;

public static class EffectSystem {

  public static unsafe void UpdateDecoils(Frame f, LocalComponents localComponents) {
    FP time = f.Global->Time.Time;
    FP fadeDuration = GameSettings.Instance.AnimationSettings.DecoilFadeDuration;
    Color color = Color.white;

    DecoilIterator it = f.GetAllDecoils();
    while (it.Next()) {
      Decoil* decoil = it.Current;
      LocalDecoil localDecoil = localComponents.GetLocalDecoil(decoil->EntityRef);
      
      FP lifeTimeEndTime = decoil->LifeSpan.EndTime;
      // Example: EndTime 10, fade 2 and time 9.5 give an inverse lerp of 0.75, so the alpha is
      // 0.25.
      float progress = 1 - FPMathUtil.InverseLerp(lifeTimeEndTime - fadeDuration, lifeTimeEndTime, time).AsFloat;

      color.a = progress;
      localDecoil.References.Background.color = color;
      localDecoil.References.Foreground.color = color;
    }
  }
}
