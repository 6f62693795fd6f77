/// <summary>
/// Fair coin flip: Unity's integer Random.Range excludes max, giving 0 or 1.
/// </summary>
public static class RandomUtil
{
	public static bool RandomBool()
	{
		return UnityEngine.Random.Range(0, 2) == 1;
	}
}
