/*
 * An ITimer driven by Unity's Update, counting unscaled seconds, so it keeps running when
 * Time.timeScale is zero. The interval is in whole seconds, and the action fires on the first
 * frame where the accumulated time is strictly greater than it. For example, with interval 2 at 60
 * fps it fires on about frame 121. With autoReset the count restarts from zero; without it the
 * timer stops and keeps the accumulated time.
 */
using System;
using UnityEngine;

namespace Utils
{
	public class UnityTimer : MonoBehaviour, ITimer
	{
		private double time;
		private bool timerEnabled;
		private bool autoReset;
		private int interval;
		private Action elapsedAction;

		public double Time
		{
			get { return this.time; }
		}

		private void Update()
		{
			if (this.timerEnabled) {
				// Overshoot is discarded on reset, so successive firings drift by up to one frame
				// each.
				this.time += UnityEngine.Time.unscaledDeltaTime;
				if (this.time > this.interval) {
					this.elapsedAction();
					if (this.autoReset) {
						this.ResetTimer();
					}
					else {
						this.Stop();
					}
				}
			}
		}

		private void ResetTimer()
		{
			this.time = 0;
		}

		void ITimer.Start()
		{
			this.timerEnabled = true;
		}

		public void Stop()
		{
			this.timerEnabled = false;
		}

		public void Enable(bool enable)
		{
			this.timerEnabled = enable;
		}

		public bool IsEnabled()
		{
			return this.timerEnabled;
		}

		public void AutoReset(bool autoReset)
		{
			this.autoReset = autoReset;
		}

		public void SetInterval(int interval)
		{
			this.interval = interval;
		}

		public void RegisterElapsedAction(Action action)
		{
			this.elapsedAction = action;
    }
  }
}
