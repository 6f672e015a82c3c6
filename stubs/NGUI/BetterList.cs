// Stands in for NGUI: BetterList<T>, a list whose buffer and size the callers read directly.
using System;
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IList<T>
{
	public T[] buffer;
	public int size;

	public delegate int CompareFunc(T left, T right);

	public int Count => size;

	public bool IsReadOnly => false;

	public T this[int i]
	{
		get => buffer[i];
		set => buffer[i] = value;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i) yield return buffer[i];
	}

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, size * 2));
		buffer[size++] = item;
	}

	// An index outside the list adds the item at the end.
	public void Insert(int index, T item)
	{
		if (index < 0 || index >= size)
		{
			Add(item);
			return;
		}
		Add(default);
		Array.Copy(buffer, index, buffer, index + 1, size - 1 - index);
		buffer[index] = item;
	}

	public int IndexOf(T item) => buffer == null ? -1 : Array.IndexOf(buffer, item, 0, size);

	public bool Contains(T item) => IndexOf(item) >= 0;

	public bool Remove(T item)
	{
		int index = IndexOf(item);
		if (index < 0) return false;
		RemoveAt(index);
		return true;
	}

	// An index outside the list removes nothing.
	public void RemoveAt(int index)
	{
		if (index < 0 || index >= size) return;
		--size;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default;
	}

	// The last item, taken off the list (default when empty).
	public T Pop()
	{
		if (size == 0) return default;
		T item = buffer[--size];
		buffer[size] = default;
		return item;
	}

	// The last item, left on the list (default when empty).
	public T Peek() => size == 0 ? default : buffer[size - 1];

	public void Clear()
	{
		if (buffer != null) Array.Clear(buffer, 0, size);
		size = 0;
	}

	public void CopyTo(T[] array, int arrayIndex)
	{
		if (size > 0) Array.Copy(buffer, 0, array, arrayIndex, size);
	}

	// Stable: items that compare equal keep their order.
	public void Sort(CompareFunc comparer)
	{
		for (int i = 1; i < size; ++i)
		{
			T item = buffer[i];
			int j = i - 1;
			for (; j >= 0 && comparer(buffer[j], item) > 0; --j) buffer[j + 1] = buffer[j];
			buffer[j + 1] = item;
		}
	}
}
