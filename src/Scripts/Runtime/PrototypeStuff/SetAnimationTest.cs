/*
 * On each frame where a skeleton is assigned, makes sure the named animation is set, non-looping
 * at speed 1. It then sets its playback time from the AnimationTime slider.
 */
using UnityEngine;
using Spine.Unity;

public class SetAnimationTest : MonoBehaviour
{
  public SkeletonAnimation Skeleton;
  public string AnimationName;
  [Range(0f, 1f)]
  public float AnimationTime;

  // Update is called once per frame
  void Update()
  {
    if(Skeleton != null)
    {
      var data = new AnimationData()
      {
        Loop = false,
        Name = AnimationName,
        Offset = 0,
        Speed = 1,
      };

      SpineUtil.EnsureAnimationAndSetPlaybackTime(Skeleton, data, AnimationTime, false);
    }
  }
}
