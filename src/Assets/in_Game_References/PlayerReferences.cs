/*
 * Inspector-wired references on a player object: root and Rigidbody2D, aim arrow and mouse cross,
 * sliding particle objects, the slide AudioSource, and the sprite renderers for bullets and aim
 * markers.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerReferences : MonoBehaviour
{
  public Transform Root;
  public Rigidbody2D RigidBody;
  public Transform Arrow;
  public Transform MouseCross;

  [Header ("Particles")]
  public GameObject SlidingRight;
  public GameObject SlidingLeft;
  
  [Header("Sounds")]
  public AudioSource Slide;
  
  [Header ("Materials")]
  public List<SpriteRenderer> Bullets;
  public SpriteRenderer       ArrowSprite;
  public SpriteRenderer       MouseCrossSprite;
}
