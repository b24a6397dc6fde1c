/*
 * Logs the queue's behaviour for three vectors with priorities 1, 20 and 3. Peek shows (2,2,3) and
 * the count stays 3. Dequeue then returns (2,2,3), (3,2,3) and (1,2,3), with counts 2, 1 and 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class PriorityQueueTest
{

	public static void StartTest()
	{
		PriorityQueue queue = new PriorityQueue();

		Vector3 myFirstData = new Vector3(1, 2, 3);
		Vector3 mySecondData = new Vector3(2, 2, 3);
		Vector3 myThirdData = new Vector3(3, 2, 3);

		queue.Enqueue(myFirstData, 1);
		queue.Enqueue(mySecondData, 20);
		queue.Enqueue(myThirdData, 3);

		Debug.Log("queue.Count = " + queue.Count);
		Debug.Log("queue.Peek() = " + queue.Peek());
		Debug.Log("queue.Count = " + queue.Count);

		Debug.Log(queue.Dequeue());
		Debug.Log("queue.Count = " + queue.Count);

		Debug.Log(queue.Dequeue());
		Debug.Log("queue.Count = " + queue.Count);

		Debug.Log(queue.Dequeue());
		Debug.Log("queue.Count = " + queue.Count);

		// The queue is empty by this point, so this logs the "Queue is empty" error and then null.
		Debug.Log(queue.Dequeue());
	}
    
}
