/*
 * Local shot display data: bullet sprites and a displayed count.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Deterministic;
using Quantum;


[LocalComponent(ComponentTypes.Shots)]
public class LocalShots
{
    public List<SpriteRenderer> Bullets;
    //Stored for change diffing
    public int ShotsDisplayed;

    public void Reset()
    {
        // -1 differs from any real shot count, so the first comparison always sees a change.
        ShotsDisplayed = -1;
    }
}
