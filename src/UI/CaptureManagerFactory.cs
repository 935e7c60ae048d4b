/*
 * Always returns a new CaptureManagerWindows, whatever platform is running.
 */
using UnityEngine;

namespace UI
{
    public static class CaptureManagerFactory
    {
        public static ICaptureManager CreateCaptureManager()
        {
            return new CaptureManagerWindows();
        }
    }
}
