/*
 * Asset storing one screen shake's duration, per-axis strength, vibrato and randomness.
 */
using UnityEngine;

public class ScreenshakeSetting : ScriptableObject
{
  public float   Duration;
  public Vector3 Strength;
  public int     Vibrato;
  public float   Randomness;
}
