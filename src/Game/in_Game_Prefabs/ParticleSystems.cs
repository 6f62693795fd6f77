/*
 * Groups a prefab's particle systems under one ParticleType value.
 */
using System;
using JetBrains.Annotations;
using Quantum;
using UnityEngine;

public class ParticleSystems : MonoBehaviour
{
  [NotNull] public ParticleSystem[] Systems;
  public ParticleType Type;
}
