/*
 * Local component holding a Spine SkeletonAnimation. All four IComponent methods are empty, so
 * nothing is serialized, reset or released.
 */
using Spine.Unity;
using UnityEngine;




[LocalComponent]
public class SlomotionAnimation : IComponent
{
    public SkeletonAnimation Animation;

    public void Release()
    {
        
    }

    public void Read(ref Buffer buffer)
    {
        
    }

    public void Write(ref Buffer buffer)
    {
        
    }

    public void Reset()
    {
        
    }
}
