/*
 * Local component giving bullet entities a renderer reference for ripples.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;




[LocalComponent(EntityTypes.Bullet)]
public class LocalBulletRipple
{
    public MeshRenderer Renderer;
}
