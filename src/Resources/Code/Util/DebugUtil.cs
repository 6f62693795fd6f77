/*
 * Formats any sequence as "[a, b, c]", writing non-generic dictionary entries as "key: value"; an
 * empty sequence gives "[]".
 */
using System.Collections;
using System.Text;

public static class DebugUtil
{
	public static string ToDebugString(this IEnumerable items)
	{
		StringBuilder sb = new StringBuilder("[");
		foreach (object item in items)
		{
			if (sb.Length > 1)
				sb.Append(", ");
			if (item is DictionaryEntry entry)
				sb.Append(entry.Key).Append(": ").Append(entry.Value);
			else
				sb.Append(item);
		}
		return sb.Append("]").ToString();
	}
}
