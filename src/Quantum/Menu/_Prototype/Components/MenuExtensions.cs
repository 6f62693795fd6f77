/// <summary>
/// Small helpers for ints and Unity objects used by the menu code.
/// </summary>
public static class MenuExtensions
{
	public static int WrappingModulo(this int value, int length)
	{
		// C# % keeps the sign of the dividend, so -1 wrapped by 5 gives -1 + 5 = 4. A length of 0
		// throws.
		int result = value % length;
		return result < 0 ? result + length : result;
	}

	public static T SelectFirstNonNull<T>(this T value, params T[] alternatives) where T : UnityEngine.Object
	{
		if (value != null)
		{
			return value;
		}

		for (int i = 0; i < alternatives.Length; i++)
		{
			if (alternatives[i] != null)
			{
				return alternatives[i];
			}
		}

		return null;
	}
}
