/*
 * Local ammunition data holding a reference; Reset does nothing.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;

[LocalComponent(ComponentTypes.RespawnableAmmunition)]
public class LocalRespawnableAmmunition
{
    public AmmunitionReference Reference;

    public void Reset()
    {
    }
}
