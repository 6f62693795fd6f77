/*
 * Holds a pipe's scene references: two triggers, a button sprite, a target position and direction,
 * and particles. NewTeamID defaults to -1.
 */
using Quantum;
using Quantum.Retimed.Prototypes;
using UnityEngine;

public class Pipe : MonoBehaviour
{
    public BoxCollider2D Trigger;
    public BoxCollider2D EnterTrigger;
    public SpriteRenderer Button;
    public Transform TargetPosition;
    public Vector2 TargetDirection;
    public ParticleSystem Particle;

    public int NewTeamID = -1;
}
