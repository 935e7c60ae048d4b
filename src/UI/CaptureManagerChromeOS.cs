/*
 * Drives capture in a browser page by calling named JavaScript functions through
 * Application.ExternalCall, and takes captured bytes back through public methods that write them
 * to the media storage folder. Recording start and stop notify CaptureToolPluginCallbackReceiver
 * right after the external call, while saved images and videos are reported with their file path.
 * Camera toggling, pickers, sharing and external-app methods do nothing.
 */
using System;
using Model.Project;
using UnityEngine;


namespace UI
{
    public class CaptureManagerChromeOS : ICaptureManager
    {
        public void StartCaptureSession()
        {
            UnityEngine.Application.ExternalCall("unity.Video.startCaptureSession");
        }

        public void StopCaptureSession()
        {
            UnityEngine.Application.ExternalCall("unity.Video.stopCaptureSession");
        }

        public void ToggleFrontBackCamera() { }

        public void SetLivePreviewPosition(int x, int y, int width, int height)
        {
            UnityEngine.Application.ExternalCall("unity.Video.setLivePreviewPosition", x, y, width, height);
        }

        public void CaptureImage(string projectDataPath)
        {
            // projectDataPath is not passed to the page.
            UnityEngine.Application.ExternalCall("unity.Video.captureImage");
        }

        public void StartRecording(string projectDataPath)
        {
            UnityEngine.Application.ExternalCall("unity.Video.startRecording");
            CaptureToolPluginCallbackReceiver.Instance.OnVideoRecordingStart(projectDataPath);
        }

        public void StopRecording(string projectDataPath)
        {
            UnityEngine.Application.ExternalCall("unity.Video.stopRecording");
            // Reports the end with projectDataPath, while SaveVideoData reports it again with the
            // saved file's path.
            CaptureToolPluginCallbackReceiver.Instance.OnVideoRecordingEnd(projectDataPath);
        }

        public void SaveCapturedImage(byte[] imageData)
        {
            // The file name is always the same, so each capture overwrites the previous preview.
            string saveLocation = PersisterUtilities.GetMediaStorageLocation() + "preview.jpg";
            IOUtil.File.WriteAllBytes(saveLocation, imageData);
            CaptureToolPluginCallbackReceiver.Instance.OnImageRecorded(saveLocation);
        }

        public void CaptureCanvasImage(byte[] imageData)
        { 
             
            // Builds a single data URI string, the JPEG base64 prefix followed by the base64
            // bytes, as the one argument for the page.
            string json = @"data:image/jpeg;base64," + Convert.ToBase64String(imageData) ;
             
            UnityEngine.Application.ExternalCall("unity.Video.captureCanvasImage", json); 

        }

        public void SaveVideoData(byte[] videoData)
        {
            // Also a fixed name, so each recording replaces the last preview.webm.
            string saveLocation = PersisterUtilities.GetMediaStorageLocation() + "preview.webm";
            IOUtil.File.WriteAllBytes(saveLocation, videoData);
            CaptureToolPluginCallbackReceiver.Instance.OnVideoRecordingEnd(saveLocation);
                   
        }

        public void ShowVideoPicker(string projectDirectory) { }

        public void ShowImagePicker(string projectDirectory) { }

        public void ShowMediaPicker(string path) { }

        public void SendImageToSharedLocation(string path) { }

        public void PresentPDFToExternalApp(string path) { }

        public void PresentImageToExternalApp(string pathToStoredImage) { }

        public void OpenDirectoryInExternalApp(string path)
        {
        }
    }
}
