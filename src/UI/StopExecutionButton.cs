/*
 * Shows whether instructions are running by pulsing the stop button between red and grey, and
 * reports a stop through analytics and the notification center.
 */
using System;
using Managers;
using Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class StopExecutionButton : MonoBehaviour
    {
		public Image ImageStopButton;
		public Button ButtonStop;

		private float timer;
		private bool running;

		public AnimationCurve ExecutionCurve;
		public Color GreyTargetColor;
		public Color RedTargetColor;

		public void StopExecution()
		{
			AnalyticsLogger.Instance.LogApplicationEvent("Execution Stopped");
			NotificationCenter.Instance.OnExecutionWasStopped(EventArgs.Empty);
		}


		public void Start()
		{
			ImageStopButton.color = GreyTargetColor;
		}
		// Update is called once per frame
		public void LateUpdate()
		{
			bool isExecuting = AppManager.Instance.ExecutionEngine.numberOfCurrentlyExecutingInstructions > 0;

			// On the frame execution ends the button is reset to grey once, since the pulse below
			// no longer runs.
			if (!isExecuting && running)
			{
				ImageStopButton.color = GreyTargetColor;
			}

			running = isExecuting;


			timer += Time.deltaTime;

			if (running)
            {
                // timer % 1 repeats the curve every second; a curve value of 0 gives red and 1
                // gives grey, e.g. 0.5 gives the midpoint.
                float evaluattedValue = ExecutionCurve.Evaluate(timer % 1f);
                ImageStopButton.color = Color.Lerp(RedTargetColor, GreyTargetColor, evaluattedValue);
            }
        }
    }
}
