/*
 * Wraps a LinkedList so that adding at the tail and removing from the head publish the new count
 * through CountChanged. Count, First and Contains only read the list and publish nothing.
 */
using System.Collections.Generic;

// LinkedList, сообщающий об изменении количества элементов (очередь модальных окон GameLoader.modalsQueue)
public class LinkedListWithEvents<T>
{
	public readonly AggregatedEvent<int> CountChanged = new AggregatedEvent<int>();

	private readonly LinkedList<T> _list = new LinkedList<T>();

	public int Count
	{
		get { return _list.Count; }
	}

	public LinkedListNode<T> First
	{
		get { return _list.First; }
	}

	public bool Contains(T value)
	{
		return _list.Contains(value);
	}

	public LinkedListNode<T> AddLast(T value)
	{
		LinkedListNode<T> node = _list.AddLast(value);
		CountChanged.Publish(_list.Count);
		return node;
	}

	public void RemoveFirst()
	{
		// On an empty list this throws before anything is published.
		_list.RemoveFirst();
		CountChanged.Publish(_list.Count);
	}
}
