/*
 * Implements ICaptureManager with empty bodies throughout, so no camera, recording, picker,
 * sharing or external-app call has any effect, reports an error or returns data.
 */
using UnityEngine;

namespace UI
{
    public class CaptureManagerIOS : ICaptureManager
    {
        public void StartCaptureSession() { }
        public void StopCaptureSession() { }
        public void SetLivePreviewPosition(int x, int y, int width, int height) { }
        public void ToggleFrontBackCamera() { }
        public void CaptureImage(string projectDataPath) { }
        public void StartRecording(string projectDataPath) { }
        public void StopRecording(string projectDataPath) { }
        public void ShowVideoPicker(string projectDataPath) { }
        public void ShowImagePicker(string projectDataPath) { }
        public void ShowMediaPicker(string projectDataPath) { }
        public void SendImageToSharedLocation(string pathToStoredImage) { }
        public void PresentPDFToExternalApp(string pathToStoredPDF) { }
        public void PresentImageToExternalApp(string pathToStoredImage) { }

        /// <summary>
        /// Also empty; the path is ignored.
        /// </summary>
        public void OpenDirectoryInExternalApp(string path)
        {
        }
    }
}
