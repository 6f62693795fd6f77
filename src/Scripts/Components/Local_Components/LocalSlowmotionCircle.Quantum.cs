/*
 * Local slow-motion circle: the scale and radius constants, tween state, the circle object and its
 * start and loop sounds.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;
using MSLib;


[LocalComponent(ComponentTypes.SlowmotionCircle)]
public class LocalSlowmotionCircle
{
    public const float SCALE = 12;
    public const float RADIUS_SQRT = 36;

    public bool TweenExpanding;
    public Transform Root;
    public GameObject Circle;
    public AudioSource SoundStart;
    public AudioSource SoundLoop;

    public void Release()
    {
        // Release shrinks the circle to zero scale and deactivates it.
        TransformUtil.SetLocalScale(Circle.transform, 0);
        Circle.SetActive(false);
    }

    [ResetExpression("ScaleTween.Reset();")]
    public Tween ScaleTween = Tween.CreateStopedTween(Game.Assets.AnimationsSettings.SlomotionSphere, 0, SCALE);
}
