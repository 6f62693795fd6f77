/*
 * Moves the object toward Endposition at a constant velocity chosen so that the trip lasts
 * Duration seconds. MovementType picks one of three ways to move it, and movement starts only
 * after the first second of play.
 */
using UnityEngine;

public class Rigidbody2DMovementTest : MonoBehaviour
{
	public enum EMovementType
	{
		Velocity,
		Set,
		MovePosition
	};

	public float Duration;
	public Vector3 Endposition;
	public bool UseFullKinematicContacts;
	public EMovementType MovementType;

	private Rigidbody2D myRigidbody;
	private Vector3 velocity;
	private SphereCollider col;

	void Update()
	{
		// Movement waits until Time.time passes one second.
		if (Time.time > 1)
		{
			MyUpdate();
		}
	}

	// Use this for initialization
	void Start()
	{
		// For example, a target 10 units away with Duration 2 gives a velocity of 5 units per
		// second.
		velocity = (Endposition - transform.position) / Duration;
		col = GetComponent<SphereCollider>();

		myRigidbody = gameObject.GetComponent<Rigidbody2D>();
		myRigidbody.useFullKinematicContacts = UseFullKinematicContacts;

		velocity = (Endposition - transform.position) / Duration;
	}

	void MyUpdate()
	{
		if (MovementType == EMovementType.Set)
		{
			transform.position += velocity * Time.deltaTime;
		}
		else if (MovementType == EMovementType.Velocity)
		{
			myRigidbody.velocity = velocity;
		}
		else if (MovementType == EMovementType.MovePosition)
		{
			// Uses the larger of the frame step and the fixed step, so each MovePosition target is
			// at least one physics step ahead.
			myRigidbody.MovePosition(transform.position + velocity * Mathf.Max(Time.deltaTime, Time.fixedDeltaTime));
		}
	}
}
