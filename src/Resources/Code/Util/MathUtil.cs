/*
 * Numeric, time-format and 2D angle helpers. Angles are in degrees unless the name says Rad and
 * are measured counterclockwise from +x, and rotations turn about z, so directions, angles and
 * rotations convert into one another through these methods.
 */
using UnityEngine;

public static class MathUtil
{
	/// <summary>
	/// Strings for 0–999 are created on first request and then reused, so later calls for those
	/// values allocate nothing.
	/// </summary>
	static readonly string[] _cachedStrings = new string[1000];

	public static string ToStringCached(this int value)
	{
		if (value < 0 || value >= _cachedStrings.Length)
			return value.ToString();
		return _cachedStrings[value] ?? (_cachedStrings[value] = value.ToString());
	}

	public static int ToOneMinusOne(this bool value)
	{
		return value ? 1 : -1;
	}

	public static bool RangeOverlap(float aMin, float aMax, float bMin, float bMax)
	{
		return aMin <= bMax && bMin <= aMax;
	}

	public static float Remap(float fromMin, float fromMax, float toMin, float toMax, float value)
	{
		return Mathf.Lerp(toMin, toMax, Mathf.InverseLerp(fromMin, fromMax, value));
	}

	public static float RampLerp(float rampUpStart, float rampUpEnd, float rampDownStart, float rampDownEnd, float value)
	{
		if (value < rampUpEnd)
			return Mathf.InverseLerp(rampUpStart, rampUpEnd, value);
		// Values from rampUpEnd on use the ramp-down side, which stays 1 until rampDownStart:
		// ramps 0,1,3,4 give 0.5 at 0.5, 1 at 2, 0.5 at 3.5 and 0 past 4.
		return 1 - Mathf.InverseLerp(rampDownStart, rampDownEnd, value);
	}

	public static string MinutesSecondsFormat(float seconds)
	{
		int total = Mathf.FloorToInt(seconds);
		return string.Format("{0}:{1:00}", total / 60, total % 60);
	}

	public static string MinutesSecondsMillisecondsFormat(float seconds)
	{
		int milliseconds = Mathf.FloorToInt(seconds * 1000);
		// 65.4321 s floors to 65432 ms and prints 1:05.432; minutes are not wrapped into hours.
		return string.Format("{0}:{1:00}.{2:000}", milliseconds / 60000, milliseconds / 1000 % 60, milliseconds % 1000);
	}

	public static Vector2 RadRotate(Vector2 vector, float radians)
	{
		float sin = Mathf.Sin(radians);
		float cos = Mathf.Cos(radians);
		// Counterclockwise rotation by the standard 2×2 matrix: (1,0) turned by π/2 gives (0,1).
		return new Vector2(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos);
	}

	public static float AngleFromDirection(Vector2 direction)
	{
		return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
	}

	public static Vector2 DirectionFromAngle(float degrees)
	{
		return DirectionFromRadAngle(degrees * Mathf.Deg2Rad);
	}

	public static Vector2 DirectionFromRadAngle(float radians)
	{
		return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
	}

	public static Quaternion RotationFromAngle(float degrees)
	{
		return Quaternion.Euler(0, 0, degrees);
	}

	public static Quaternion RotationFromRadAngle(float radians)
	{
		return RotationFromAngle(radians * Mathf.Rad2Deg);
	}

	public static Quaternion RotationFromDirection(Vector2 direction)
	{
		return RotationFromAngle(AngleFromDirection(direction));
	}

	public static float AngleFromRotation(Quaternion rotation)
	{
		// eulerAngles.z lies in [0, 360), so a rotation built from -90 reads back as 270.
		return rotation.eulerAngles.z;
	}

	public static Vector2 DirectionFromRotation(Quaternion rotation)
	{
		return DirectionFromAngle(AngleFromRotation(rotation));
	}
}
