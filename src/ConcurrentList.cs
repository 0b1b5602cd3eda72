using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A list that several threads can change at once. Every change takes a lock, and foreach walks a
/// copy taken when the loop starts, so items may be added or removed while it runs.
/// </summary>
public class ConcurrentList<T> : IEnumerable<T>
{
	private readonly List<T> items;
	private readonly object itemsLock = new object();

	public ConcurrentList(int capacity)
	{
		items = new List<T>(capacity);
	}

	public int Count
	{
		get
		{
			lock (itemsLock)
			{
				return items.Count;
			}
		}
	}

	public void Add(T item)
	{
		lock (itemsLock)
		{
			items.Add(item);
		}
	}

	/// <summary>
	/// Removes the first match; returns false if the item was not in the list.
	/// </summary>
	public bool Remove(T item)
	{
		lock (itemsLock)
		{
			return items.Remove(item);
		}
	}

	public IEnumerator<T> GetEnumerator()
	{
		List<T> snapshot;
		lock (itemsLock)
		{
			snapshot = new List<T>(items);
		}
		return snapshot.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
