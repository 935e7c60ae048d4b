/*
 * Manages webcam capture on Windows. It also opens native image and video pickers through the
 * OpenFileWin plugin and hands files to an external file browser. StartCaptureSession builds one
 * Instance per WebCamTexture device, each with its own movie-capture object from a prefab, and
 * starts the selected one into a cloned preview RawImage. Still images, recordings and camera
 * toggles all act on captureDevices[selectedDeviceIndex], so StartCaptureSession must run before
 * any of them. Saved files get GUID names and are reported to the shared static Receiver, which
 * the session start looks up.
 */
using Model.Project;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UI;
using UnityEngine;

namespace UI
{

	public class CaptureManagerWindows : ICaptureManager
	{
		public GUISkin _skin;
		public GameObject _prefab;

		[DllImport("OpenFileWin", CharSet = CharSet.Ansi)]
		public static extern IntPtr GetImageURL(string projectDirectory);

		[DllImport("OpenFileWin", CharSet = CharSet.Ansi)]
		public static extern IntPtr GetVideoURL(string projectDirectory);

		private Instance[] captureDevices;

		/// <summary>
		/// Index into captureDevices of the camera currently feeding the preview and the capture
		/// object; it is kept across sessions and only changed by ToggleFrontBackCamera.
		/// </summary>
		private int selectedDeviceIndex = 0;
		/// <summary>
		/// Static, so every instance of this manager reports to whichever receiver the latest
		/// StartCaptureSession found in the scene.
		/// </summary>
		private static CaptureToolPluginCallbackReceiver Receiver;

		/// <summary>
		/// Pairs a device name with its live texture and the capture component that records from
		/// that texture; texture stays null until StartWebcam succeeds and is reset to null by
		/// StopWebcam.
		/// </summary>
		class Instance
		{
			public string name;
			public WebCamTexture texture;
			public AVProMovieCaptureFromTexture capture;
		}

		private void StartWebcam(Instance instance)
		{
			// Requests 1024x1024 at 30 fps; the device may deliver another size, so the width and
			// height read below are the real ones.
			instance.texture = new WebCamTexture(instance.name, 1024, 1024, 30);
			instance.texture.Play();
			if (instance.texture.isPlaying)
			{
				// get closest power of 2 to given sizes
				// needs to be done as prior to Unity 4.0, webcam textures have to be
				// sampled by POT-aware shaders, and only use (0..size) portion of the texture
				bool needsScale = SystemInfo.npotSupport == NPOTSupport.None;
				if (needsScale)
				{
					float gwidth = Mathf.NextPowerOfTwo(instance.texture.width);
					float gheight = Mathf.NextPowerOfTwo(instance.texture.height);
					// The region is given as a fraction of the padded texture: a 640x480 feed pads
					// to 1024x512, giving a rect of 0.625 by 0.9375.
					instance.capture.SetSourceTextureRegion(instance.texture, new Rect(0, 0, instance.texture.width / gwidth, instance.texture.height / gheight));
				}
				else
				{
					instance.capture.SetSourceTexture(instance.texture);
				}
				previewImage.texture = instance.texture;
				// Matches the preview's shape to the feed, for example 640/480 gives 1.333.
				previewImage.GetComponent<UnityEngine.UI.AspectRatioFitter>().aspectRatio = instance.texture.width / (float)instance.texture.height;
			}
			else
			{
				// A device that fails to play is released at once, so texture is null again and
				// later reads of its size will fail.
				StopWebcam(instance);
			}
		}

		private void StopWebcam(Instance instance)
		{
			// Guards against devices never started or already stopped, so this can be called
			// repeatedly.
			if (instance.texture != null)
			{
				if (instance.capture != null && instance.capture.IsCapturing())
				{
					instance.capture.StopCapture();
				}
				instance.texture.Stop();
				UnityEngine.Object.Destroy(instance.texture);
				instance.texture = null;
			}
		}

		void OnDestroy()
		{
			for (int i = 0; i < captureDevices.Length; ++i)
			{
				StopWebcam(captureDevices[i]);
				// Uses Unity's bool conversion, which is false for a missing or already destroyed
				// component.
				if (captureDevices[i].capture)
				{
					GameObject.Destroy(captureDevices[i].capture.gameObject);
				}
			}
		}

        private UnityEngine.UI.RawImage previewImage = null;
        
		public void StartCaptureSession()
		{
            // Receiver and the prefab are resolved before any device is created, since every
            // capture object comes from the prefab and every saved file is reported to Receiver.
            Receiver = GameObject.FindObjectOfType<CaptureToolPluginCallbackReceiver>();
            _prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("WebcamCapturePrefab");
            


            // Unity's null check also holds once StopCaptureSession has destroyed the preview
            // object, so a new clone is made for each session.
            if (previewImage == null)
            {
                GameObject previewObject = GameObject.Instantiate(CaptureToolPane.Instance.LivePreviewRawImage.gameObject);
                previewObject.transform.SetParent(CaptureToolPane.Instance.LivePreviewRawImage.transform.parent, false);
                previewImage = previewObject.GetComponent<UnityEngine.UI.RawImage>();
                previewImage.enabled = true;
                previewImage.color = Color.white;
            }
            

            int ndevices = WebCamTexture.devices.Length;
			captureDevices = new Instance[ndevices];
			for (int i = 0; i < ndevices; i++)
			{
                
                GameObject go = GameObject.Instantiate(_prefab);


                captureDevices[i] = new Instance()
				{
					name = WebCamTexture.devices[i].name,
					capture = go.GetComponent<AVProMovieCaptureFromTexture>()
				};
			}

			if (ndevices > 0)
			{
				// If a session with fewer devices starts after an earlier toggle,
				// selectedDeviceIndex can point past the new array.
				StartWebcam(captureDevices[selectedDeviceIndex]);
			}
		}

		public void StopCaptureSession()
		{
			
            GameObject.Destroy(previewImage.gameObject);

			if (captureDevices.Length <= (selectedDeviceIndex - 1))
			{
				StopWebcam(captureDevices[selectedDeviceIndex]);
			}
            // Reuses the teardown path to stop every device and destroy each capture object.
            OnDestroy();
        }

		/// <summary>
		/// WebCamTextures tend to rummage through "kCheckedDevices" and retain deleted textures.  Here we validate and remove the missing textures.
		/// </summary>
		void ValidateInstances()
		{
			List<Instance> tmpCaptureDevices = new List<Instance>();
			// An instance is added once per current device with the same name, so devices that
			// have been unplugged drop out of the array.
			for(int i = 0; i < captureDevices.Length; ++i)
			{
				foreach(WebCamDevice device in WebCamTexture.devices)
				{
					if(device.name == captureDevices[i].name)
						tmpCaptureDevices.Add(captureDevices[i]);
				}
			}

			captureDevices = tmpCaptureDevices.ToArray();
		}

		public void ToggleFrontBackCamera()
		{
			ValidateInstances();
			var oldDeviceIndex = selectedDeviceIndex;
			if(captureDevices.Length > 1)
			{
				// Cycles through devices in order: with three cameras, index 2 wraps to 0. With
				// one camera the index stays put and nothing restarts.
				selectedDeviceIndex++;
				if(selectedDeviceIndex == captureDevices.Length)
				{
					selectedDeviceIndex = 0;
				}
			}

			if(captureDevices.Length > 0 && oldDeviceIndex != selectedDeviceIndex) 
			{
				StopWebcam(captureDevices[oldDeviceIndex]);
				StartWebcam(captureDevices[selectedDeviceIndex]);
			}
		}

		public void SetLivePreviewPosition(int x, int y, int width, int height)
		{
		}

		private void SaveImageFromCanvas(Instance instance, string path)
		{
			int width = instance.texture.width;
			int height = instance.texture.height;

			// Copies the current webcam frame into an RGB24 texture so it can be encoded. The copy
			// is taken at the webcam texture's reported size.
			Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);

			texture.SetPixels32(instance.texture.GetPixels32());

			texture.Apply();

			SaveTexture2D(texture, path);
			UnityEngine.Object.Destroy(texture);
		}

		private void SaveTexture2D(Texture2D tex, string path)
		{
			// The path is joined by plain concatenation, so callers must pass a folder path ending
			// in a separator, for example "C:/proj/" + guid + ".jpg".
			string modPath = path+System.Guid.NewGuid()+".jpg";
			// ensure that they path they've provided is accurate
			string dirName = System.IO.Path.GetDirectoryName(modPath);
			IOUtil.Directory.CreateDirectory(dirName);

			// Quality 100 is the highest JPEG quality.
			byte[] tex_bytes = tex.EncodeToJPG(100);
			IOUtil.File.WriteAllBytes(modPath, tex_bytes);

            Receiver.OnImageRecorded(modPath);
		}

		public void CaptureImage(string projectDataPath)
		{
			SaveImageFromCanvas(captureDevices[selectedDeviceIndex], projectDataPath);
		}

		public void StartRecording(string projectDataPath)
		{
			// All recording settings must be set before StartCapture, which uses them. The output
			// size comes from the live texture's actual dimensions.
			captureDevices[selectedDeviceIndex].capture.SelectRecordingResolution(captureDevices[selectedDeviceIndex].texture.width, captureDevices[selectedDeviceIndex].texture.height);
			captureDevices[selectedDeviceIndex].capture._frameRate = AVProMovieCaptureBase.FrameRate.Thirty;
			captureDevices[selectedDeviceIndex].capture._maxVideoSize = new Vector2(captureDevices[selectedDeviceIndex].texture.width, captureDevices[selectedDeviceIndex].texture.height);
			captureDevices[selectedDeviceIndex].capture._forceFilename = System.Guid.NewGuid()+".avi";
			captureDevices[selectedDeviceIndex].capture._fps = 30;
			captureDevices[selectedDeviceIndex].capture._outputFolderPath = projectDataPath; 
			
			captureDevices[selectedDeviceIndex].capture.StartCapture();
            // Builds the same full path the capture will write: _outputFolderPath plus
            // _forceFilename.
            Receiver.OnVideoRecordingStart (projectDataPath+captureDevices[selectedDeviceIndex].capture._forceFilename);
		}
		
		public void StopRecording (string projectDataPath)
		{
            // Saves a still frame from the live texture into the current project save path before
            // the recording is stopped; it is reported through OnImageRecorded as usual.
            SaveImageFromCanvas(captureDevices[selectedDeviceIndex], Managers.AppManager.Instance.CurrentProjectSavePath);
            captureDevices [selectedDeviceIndex].capture.StopCapture ();

            Receiver.OnVideoRecordingEnd(projectDataPath + captureDevices[selectedDeviceIndex].capture._forceFilename);
		}

		public void ShowVideoPicker(string projectDirectory)
		{
			IntPtr url = GetVideoURL(PersisterUtilities.GetMediaStorageLocation());
			string path = Marshal.PtrToStringBSTR(url);
			if(!string.IsNullOrEmpty(path))
			{
				// move the media to the Page media location
				string newPath = path.StartsWith(projectDirectory) ? path : projectDirectory+System.Guid.NewGuid()+System.IO.Path.GetExtension(path);
				// don't copy if a user chooses a video from the picker that is already in the project.
				if(path != newPath)
				{
					IOUtil.File.Copy(path, newPath);
				}

				// The pane is only told about the file once it is confirmed on disk, whether
				// copied or already present.
				if(IOUtil.File.Exists(newPath))
				{
					CaptureToolPane.Instance.OnVideoSelectedFromPicker(newPath);
				}
			}
		}

		public void ShowImagePicker(string projectDirectory)
		{
			IntPtr url = GetImageURL(PersisterUtilities.GetMediaStorageLocation());
			string path = Marshal.PtrToStringBSTR(url);
			if(!string.IsNullOrEmpty(path))
			{
				//move the media to the Page media location
				string newPath = path.StartsWith(projectDirectory) ? path : projectDirectory+System.Guid.NewGuid()+System.IO.Path.GetExtension(path);
                // For a network target the file is not copied; the picked path is passed on with
                // the flag set to true instead.
                if (PrefixManager.IsNetworkPath(newPath))
                {
                    if (IOUtil.File.Exists(path))
                    {
                        CaptureToolPane.Instance.OnImageSelectedFromPicker(path, true);
                    }
                }
                else
                {
                    // don't copy if a user chooses an image from the picker that is already in the project.
                    if (path != newPath)
                    {
                        IOUtil.File.Copy(path, newPath);
                    }

                    if (IOUtil.File.Exists(newPath))
                    {
                        CaptureToolPane.Instance.OnImageSelectedFromPicker(newPath, false);
                    }
                }
			}
		}

		public void ShowMediaPicker(string projectDirectory)
		{
			throw new NotImplementedException("On IOS we want to show either images or videos, so its easier for the user to select");
		}

		public void SendImageToSharedLocation(string path)
		{
			
		}

		public void PresentPDFToExternalApp(string path)
		{
			OpenInFileBrowser.Open(path);
		}

        public void PresentImageToExternalApp(string pathToStoredImage)
        {
            // The stored path is relative to the current file prefix, so the prefix is added
            // before opening.
            OpenInFileBrowser.Open(PrefixManager.GetCurrentFilePrefix() + pathToStoredImage);
        }
        
        /// <summary>
        /// Opens the directory in file explorer.
        /// </summary>
        /// <param name="path">Path.</param>
        public void OpenDirectoryInExternalApp(string path)
        {

            OpenInFileBrowser.Open(path);
        }
	}
}
