/*
 * Timer contract with interval, auto-reset, enable flag, start and stop, and an action registered
 * to run when it elapses.
 */
using System;

namespace Utils
{
    /// <summary>
    ///  Interface for a Timer object
    /// </summary>
    public interface ITimer
    {
        void Start();

        void Stop();

        void Enable(bool enable);

        bool IsEnabled();
        
        void AutoReset( bool autoReset);

        void SetInterval(int interval);

        void RegisterElapsedAction(System.Action action);
    }
}
