/*
 * Runs queued actions on Unity's main thread, emptying the whole shared static queue during each
 * Update.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UI;
using Managers;

public class DoOnMainThread : MonoBehaviour
{
	public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

	public void Update()
	{
		while (ExecuteOnMainThread.Count > 0) {
			ExecuteOnMainThread.Dequeue().Invoke();
		}
	}
}
