/*
 * Implements ICaptureManager where only OpenDirectoryInExternalApp does work, passing the path to
 * OpenInFileBrowser; all capture, picker and sharing calls are empty. A delegate type and a
 * matching static method are declared for calls coming from native code.
 */
using UnityEngine;
using AOT;
using Managers;
using Model.Project;

namespace UI
{
    public class CaptureManagerOSX : ICaptureManager
    {
        public delegate void CaptureControllerOSXCallback(string receiverName, string method, string parameter);

        /// <summary>
        /// MonoPInvokeCallback marks this static method so an ahead-of-time runtime can hand it to
        /// native code as a function pointer; its body is empty, so any such call is dropped.
        /// </summary>
        [MonoPInvokeCallback(typeof(CaptureControllerOSXCallback))]
        public static void PassCallbackToMessageReceiver(string receiverName, string method, string parameter)
        {
        }

        public void StartCaptureSession() { }
        public void StopCaptureSession() { }
        public void SetLivePreviewPosition(int x, int y, int width, int height) { }
        public void CaptureImage(string projectDataPath) { }
        public void StartRecording(string projectDataPath) { }
        public void StopRecording(string projectDataPath) { }
        public void ToggleFrontBackCamera() { }
        public void ShowVideoPicker(string projectDirectory) { }
        public void ShowImagePicker(string projectDirectory) { }
        public void ShowMediaPicker(string projectDataPath) { }
        public void SendImageToSharedLocation(string path) { }
        public void PresentPDFToExternalApp(string projectDataPath) { }
        public void PresentImageToExternalApp(string pathToStoredImage) { }
        public void OpenDirectoryInExternalApp(string path)
        {
            OpenInFileBrowser.Open(path);
        }
    }
}
