/*
 * An ITimer on System.Timers.Timer, whose interval is in milliseconds. Elapsed fires on a
 * thread-pool thread, so the registered action runs off Unity's main thread and Unity objects are
 * not touched directly from it.
 */
using System;

namespace Utils
{
	public class MonoTimer : ITimer
	{
		private System.Timers.Timer timer;
		private Action elapsedAction;

		public MonoTimer(int interval)
		{
			this.timer = new System.Timers.Timer(interval);
			this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.ElapsedHandler);
		}

		private void ElapsedHandler(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Firing before any action is registered does nothing.
			if (this.elapsedAction != null) {
				this.elapsedAction.Invoke();
			}
		}

		public void Start()
		{
			this.timer.Start();
		}

		public void Stop()
		{
			this.timer.Stop();
		}

		public void Enable(bool enable)
		{
			// Enabled true behaves like Start and false like Stop.
			this.timer.Enabled = enable;
		}

		public bool IsEnabled()
		{
			return this.timer.Enabled;
		}

		public void AutoReset(bool autoReset)
		{
			this.timer.AutoReset = autoReset;
		}

		public void SetInterval(int interval)
		{
			this.timer.Interval = interval;
		}

		public void RegisterElapsedAction(Action action)
		{
			// Replaces any earlier action; only one is kept.
			this.elapsedAction = action;
		}
	}
}
