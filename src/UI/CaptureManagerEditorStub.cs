/*
 * Implements ICaptureManager by logging an error for capture, recording and media-picker calls,
 * ignoring the video and image pickers, and opening shared or presented files in the system file
 * browser.
 */
using UnityEngine;

namespace UI
{
    public class CaptureManagerEditorStub : ICaptureManager
    {
        public void StartCaptureSession()
        {
            Debug.LogError("Unimplemented StartSession");
        }

        public void StopCaptureSession()
        {
            Debug.LogError("Unimplemented StopSession");
        }

        public void ToggleFrontBackCamera()
        {
            Debug.LogError("Unimplemented ToggleFrontBackCamera");
        }

        public void SetLivePreviewPosition(int x, int y, int width, int height)
        {
            Debug.LogError("Unimplemented SetLivePreviewPosition");
        }

        public void CaptureImage(string projectDataPath)
        {
            Debug.LogError("Unimplemented CaptureImage");
        }

        public void StartRecording(string projectDataPath)
        {
            Debug.LogError("Unimplemented StartRecording");
        }

        public void StopRecording(string projectDataPath)
        {
            Debug.LogError("Unimplemented StopRecording");
        }

        public void ShowMediaPicker(string projectDirectory)
        {
            // Unlike the other log messages, this one includes the directory it was asked for.
            Debug.LogError("Unimplemented ShowMediaPicker " + projectDirectory);
        }

        /// <summary>
        /// Silent no-ops, unlike ShowMediaPicker, so nothing appears in the console.
        /// </summary>
        public void ShowVideoPicker(string projectDataPath) { }

        public void ShowImagePicker(string projectDataPath) { }

        public void SendImageToSharedLocation(string pathToStoredImage)
        {
            // The current file prefix from PrefixManager goes in front of the stored path before
            // opening; OpenDirectoryInExternalApp passes its path unchanged.
            OpenInFileBrowser.Open(PrefixManager.GetCurrentFilePrefix() + pathToStoredImage);
        }

        public void PresentPDFToExternalApp(string currentPDFSavePath)
        {
            OpenInFileBrowser.Open(PrefixManager.GetCurrentFilePrefix() + currentPDFSavePath);
        }

        public void PresentImageToExternalApp(string pathToStoredImage)
        {
            OpenInFileBrowser.Open(PrefixManager.GetCurrentFilePrefix() + pathToStoredImage);
        }

        public void OpenDirectoryInExternalApp(string path)
        {
            OpenInFileBrowser.Open(path);
        }
    }
}
