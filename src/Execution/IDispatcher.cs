/*
 * Dispatches an action together with the time it was first meant to start.
 */
using System;

namespace Execution
{
    public interface IDispatcher
    {
        void DispatchAction(Action action, DateTime initialStartTime);
    }
}
