/*
 * Calls Countdown.EndOfAnimation once every StepDuration seconds of unscaled time, counting from
 * each OnEnable.
 */
using UnityEngine;

public class CountdownAnimation : MonoBehaviour
{
	public Countdown Countdown;
	public float StepDuration = 0.6f;

	private float _nextStep;

	void OnEnable()
	{
		_nextStep = Time.unscaledTime + StepDuration;
	}

	void Update()
	{
		if (Time.unscaledTime >= _nextStep)
		{
			// Advancing from the previous target, not from the current time, keeps the steps
			// evenly spaced. After a long frame it fires once per frame until it has caught up.
			_nextStep += StepDuration;
			Countdown.EndOfAnimation();
		}
	}
}
