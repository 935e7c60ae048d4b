/*
 * Defers actions to Update, which runs each one on Unity's main thread once more than
 * MinimalBlockExecutionTime (300 ms) has passed since the start time given with it. Every frame it
 * then ticks WaitForController.
 */
using Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Execution
{
    public class Dispatcher : MonoBehaviour, IDispatcher
    {
        public class DispatchedAction
        {
            public DispatchedAction(Action action, DateTime InstructionStartedTime)
            {
                this.TimeStamp = InstructionStartedTime;
                this.Action = action;
            }

            public DateTime TimeStamp { get; private set; }
            public Action Action { get; private set; }
        }

        private const int MinimalBlockExecutionTime = 300; // milli seconds

        private readonly List<DispatchedAction> ExecuteOnMainThread = new List<DispatchedAction>();

        public void Initialize()
        {
        }

        public void Update()
        {
            if (this.ExecuteOnMainThread.Count > 0)
            {
                // Iterates a copy so that finished actions can be removed inside the loop; actions
                // added during an Invoke wait for the next frame. An action stamped at time 0 is
                // skipped in a frame at 250 ms and runs in a frame at 316 ms. Because the caller
                // supplies the time, an action stamped more than 300 ms ago runs in the next
                // Update.
                foreach (var dispAction in this.ExecuteOnMainThread.ToArray())
                {
                    if (DateTime.Now.Subtract(dispAction.TimeStamp).TotalMilliseconds > MinimalBlockExecutionTime)
                    {
                        dispAction.Action.Invoke();
                        this.ExecuteOnMainThread.Remove(dispAction);
                    }
                }
            }

            // Ticks every frame, even when no actions are queued.
            WaitForController.Instance.Tick();
        }

        public void DispatchAction(System.Action action, DateTime initialStartTime)
        {
            this.ExecuteOnMainThread.Add(new DispatchedAction(action, initialStartTime));
        }
    }
}
