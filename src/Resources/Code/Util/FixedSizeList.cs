/// <summary>
/// Fixed-capacity array with a separate Count; Add past capacity throws, and Clear only resets
/// Count, leaving stored items in place.
/// </summary>
public class FixedSizeList<T>
{
	public readonly T[] Items;
	public int Count;

	public FixedSizeList(int capacity)
	{
		Items = new T[capacity];
	}

	public T this[int index]
	{
		get { return Items[index]; }
		set { Items[index] = value; }
	}

	public void Add(T item)
	{
		Items[Count++] = item;
	}

	public void Clear()
	{
		Count = 0;
	}
}
