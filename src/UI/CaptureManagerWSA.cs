/*
 * Implements ICaptureManager where the session methods only take and release a busy flag,
 * ShowMediaPicker throws NotImplementedException, and every other member is empty.
 */
using UnityEngine;

namespace UI
{
    public class CaptureManagerWSA : ICaptureManager
    {
        private bool   initializedMediaCapture = false;

        private bool           busy = false;
        private string recordedVideoPath = null;
        private Rect           livePreviewRect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
        private bool           mediaCaptureInUse = false;

        public void StartCaptureSession()
        {
            // Waits for busy to be false; within this class the flag is only set and cleared
            // inside these two session methods.
            while (busy) { }
            busy = true;
            // no session work runs on this platform, so the session is free again
            busy = false;
        }

        public void StopCaptureSession()
        {
            while (busy) { }
            busy = true;
            // no session work runs on this platform, so the session is free again
            busy = false;
        }

        public void ToggleFrontBackCamera()
        {

        }

        public void SetLivePreviewPosition(int x, int y, int width, int height)
        {
        }

        public void CaptureImage(string projectDataPath)
        {
        }

        public void StartRecording(string projectDataPath)
        {
        }

        public void StopRecording(string projectDataPath)
        {
        }

        public void ShowVideoPicker(string projectDirectory)
        {
        }

        public void ShowImagePicker(string projectDirectory)
        {
        }

        public void ShowMediaPicker(string path)
        {
            // Callers reaching this get an exception, so they must use ShowVideoPicker or
            // ShowImagePicker instead, which return without doing anything.
            throw new System.NotImplementedException("On IOS we want to show either images or videos, so its easier for the user to select");
        }

        public void SendImageToSharedLocation(string path)
        {
        }

        public void PresentPDFToExternalApp(string path)
        {
        }

        public void PresentImageToExternalApp(string pathToStoredImage)
        {
        }

        public void OpenDirectoryInExternalApp(string path)
        {
        }

        private void UpdateLivePreviewRect(Rect rect)
        {
        }
    }
}
