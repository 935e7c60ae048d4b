// Stand-in for the movie capture plug-in (a video encoder, not rebuilt here). Capturing writes the frames
// of the source texture, as JPEG images one after the other, into the named file when the capture stops.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AVProMovieCaptureBase : MonoBehaviour
{
	public enum FrameRate { Fifteen = 15, TwentyFour = 24, TwentyFive = 25, Thirty = 30, Sixty = 60 }

	public FrameRate _frameRate = FrameRate.Thirty;
	public Vector2 _maxVideoSize;
	public string _forceFilename;
	public int _fps = 30;
	public string _outputFolderPath;
	protected bool capturing;
	protected readonly List<byte[]> frames = new List<byte[]> ();

	public bool IsCapturing () { return capturing; }

	public void SelectRecordingResolution (int width, int height) { _maxVideoSize = new Vector2 (width, height); }

	public virtual bool StartCapture ()
	{
		frames.Clear ();
		capturing = true;
		return true;
	}

	public virtual void StopCapture ()
	{
		if (!capturing) return;
		capturing = false;
		Directory.CreateDirectory (_outputFolderPath);
		using (FileStream file = File.Create (Path.Combine (_outputFolderPath, _forceFilename)))
			foreach (byte[] frame in frames) file.Write (frame, 0, frame.Length);
	}
}

public class AVProMovieCaptureFromTexture : AVProMovieCaptureBase
{
	Texture source;

	public void SetSourceTexture (Texture texture) { source = texture; }

	public void SetSourceTextureRegion (Texture texture, Rect region) { source = texture; }

	void Update ()
	{
		if (!capturing || source == null) return;
		var frame = new Texture2D (source.width, source.height);
		if (source is WebCamTexture cam) frame.SetPixels32 (cam.GetPixels32 ());
		frames.Add (frame.EncodeToJPG (75));
	}
}
