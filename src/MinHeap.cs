using System;
using System.Collections.Generic;

/// <summary>
/// Binary heap that always hands out its smallest item first. It grows past the capacity given to
/// the constructor.
/// </summary>
public class MinHeap<T> where T : IComparable<T>
{
	private List<T> items;

	public MinHeap(int capacity)
	{
		items = new List<T>(capacity);
	}

	public int Count
	{
		get { return items.Count; }
	}

	public void Add(T item)
	{
		items.Add(item);
		MoveUp(items.Count - 1);
	}

	/// <summary>
	/// Moves an item already in the heap up to its place after its value fell.
	/// </summary>
	public void Decreased(T item)
	{
		MoveUp(items.IndexOf(item));
	}

	// Moves the item at index up while it is smaller than its parent.
	private void MoveUp(int index)
	{
		while (index > 0)
		{
			int parent = (index - 1) / 2;
			if (items[index].CompareTo(items[parent]) >= 0)
				break;

			Swap(index, parent);
			index = parent;
		}
	}

	/// <summary>
	/// Removes and returns the smallest item. The heap must not be empty.
	/// </summary>
	public T ExtractFirst()
	{
		T first = items[0];
		int last = items.Count - 1;
		items[0] = items[last];
		items.RemoveAt(last);

		// Move the item now at the root down while a child is smaller.
		int index = 0;
		int count = items.Count;
		while (true)
		{
			int left = index * 2 + 1;
			int right = left + 1;
			int smallest = index;

			if (left < count && items[left].CompareTo(items[smallest]) < 0)
				smallest = left;

			if (right < count && items[right].CompareTo(items[smallest]) < 0)
				smallest = right;

			if (smallest == index)
				break;

			Swap(index, smallest);
			index = smallest;
		}

		return first;
	}

	private void Swap(int a, int b)
	{
		T temp = items[a];
		items[a] = items[b];
		items[b] = temp;
	}
}
