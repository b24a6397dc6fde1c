/*
 * Priority queue backed by a list kept sorted from highest to lowest priority. Enqueue finds the
 * insert point by a linear scan, and Dequeue and Peek read index 0. On an empty queue they log an
 * error and return null, or 0 for PeekPriority.
 */
using System.Collections.Generic;
using UnityEngine;

public class PriorityQueue
{
	List<PrioritizedObject> objects;

    public int Count
    {
        get
        {
            return objects.Count;
        }
    }

	public PriorityQueue()
	{
		objects = new List<PrioritizedObject>();
	}

	public void Enqueue(object obj, float priority)
	{
		PrioritizedObject prioritizedObj = new PrioritizedObject(obj, priority);

		int size = objects.Count;
		bool inserted = false;
		for (int i = 0; i < size; i++)
		{
			// The comparison is strictly greater, so an equal priority goes after existing ones
			// and ties come out first-in first-out. Enqueuing priorities 1, 20 and 3 gives the
			// order 20, 3, 1.
			if (prioritizedObj.priority > objects[i].priority)
			{
				inserted = true;
				objects.Insert(i, prioritizedObj);
				break;
			}
		}
		// The new item has the lowest priority so far, or the list was empty, so it goes at the
		// end.
		if (!inserted)
			objects.Add(prioritizedObj);
	}

	public object Dequeue()
	{
		if (objects.Count > 0)
		{
			object obj = objects[0].obj;
			objects.RemoveAt(0);
			return obj;
		}
		else
		{
			Debug.LogError("Queue is empty");
			return null;
		}
	}

	public object Peek()
	{
		if (objects.Count > 0)
		{
			return objects[0].obj;
		}
		else
		{
			Debug.LogError("Queue is empty");
			return null;
		}
	}

    public float PeekPriority()
    {
        if(objects.Count > 0)
        {
            return objects[0].priority;
        }
        else
        {
            Debug.LogError("Queue is empty");
            // This 0 cannot be told apart from a real priority of 0.
            return 0;
        }
    }

	class PrioritizedObject
	{
		public object obj;
		public float priority;

		public PrioritizedObject(object obj, float priority)
		{
			this.obj = obj;
			this.priority = priority;
		}
	}
}
