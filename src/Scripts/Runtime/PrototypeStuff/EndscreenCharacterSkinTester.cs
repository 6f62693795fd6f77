using System;
using UnityEngine;
using Spine.Unity;
using Quantum;

public class EndscreenCharacterSkinTester : MonoBehaviour {
  public SkeletonAnimation Skeleton;
  public AssetsReferences Assets;

  /// <summary>
  /// With enableCrown, "WithCrown" is appended, so that skin must exist in the skeleton data.
  /// Failures are logged, not rethrown.
  /// </summary>
  void ApplySkin(string skinName, bool enableCrown) {

    try {
      Spine.Skin skin = null;
      Skeleton.skeleton.SetSkin(skin); // the unity spine version of the plugin breaks sometimes when you try to set the skin to the same skin again! so we need to this this dirty workaround.
      Skeleton.Initialize(true);
      if (enableCrown) {
        skinName += "WithCrown";
      }
      Skeleton.skeleton.SetSkin(skinName);
    } catch (Exception e) {
      Debug.LogErrorFormat("skin name {0}, enableCrown {1} failed", skinName, enableCrown);
      Debug.LogException(e);
    }
  }
}
