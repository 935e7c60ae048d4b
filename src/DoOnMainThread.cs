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
	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

	public void Update()
	{
		Action action;
		while (ExecuteOnMainThread.TryDequeue(out action)) {
			action.Invoke();
		}
	}
}
