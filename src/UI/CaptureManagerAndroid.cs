/*
 * Implements ICaptureManager with empty bodies only, so every capture, recording, picker, sharing
 * and external-app call returns at once without doing anything or reporting an error.
 */
using UnityEngine;

namespace UI
{
    public class CaptureManagerAndroid : ICaptureManager
    {
        public void StartCaptureSession() { }
        public void StopCaptureSession() { }
        public void ToggleFrontBackCamera() { }
        public void SetLivePreviewPosition(int x, int y, int width, int height) { }
        public void CaptureImage(string projectDataPath) { }
        public void StartRecording(string projectDataPath) { }
        public void StopRecording(string projectDataPath) { }
        public void ShowVideoPicker(string projectDataPath) { }
        public void ShowImagePicker(string projectDataPath) { }
        public void ShowMediaPicker(string projectDataPath) { }
        public void SendImageToSharedLocation(string projectDataPath) { }
        /// <summary>
        /// The paths passed in are ignored; nothing is opened or shared.
        /// </summary>
        public void PresentPDFToExternalApp(string currentPDFSavePath) { }
        public void PresentImageToExternalApp(string projectDataPath) { }

        public void OpenDirectoryInExternalApp(string path)
        {
        }
    }
}
