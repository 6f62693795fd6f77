/*
 * Asset holding the starting counts PoolManager prefills for entities, prefabs and components.
 */
using System;
using UnityEngine;

public class PoolSizes : ScriptableObject
{
    public int Entity;
    public int AudioSources;
    public int BulletReferences;
    public int BallReferences;
    public int BulletRipples;
    public int[] Particles;
    public int[] Decoils;
    /// <summary>
    /// Components is indexed by component ID.
    /// </summary>
    public Int32[] Components;
    public PrefabSize[] PrefabSizes;
}
