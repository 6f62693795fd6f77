/*
 * Component exposing a Spine skeleton animation and a UI fill image.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class AmmunitionReference : MonoBehaviour
{
    public SkeletonAnimation Animation;
    public Image RespawnCountDownFill;
}
