// Stand-in for the video playback plug-in (a media decoder, not rebuilt here). A movie loads when its file
// exists; it reports a fixed size and plays for as long as the caller keeps it. The display draws nothing.
using System.IO;
using UnityEngine;

public class AVProWindowsMediaMovie : MonoBehaviour
{
	public class Instance
	{
		public int Width { get { return 1280; } }
		public int Height { get { return 720; } }
		public bool IsPlaying { get; private set; }
		public string Path { get; internal set; }

		public void Play () { IsPlaying = true; Debug.Log ("Movie playing: " + Path); }
	}

	public string _folder = string.Empty;
	public string _filename = string.Empty;
	public bool _loop, _loadOnStart = true, _playOnStart = true;

	public Instance MovieInstance { get; private set; }

	public bool LoadMovie (bool showErrors)
	{
		// The folder comes from a Windows-style path that lost its root; it is taken from the file system's root.
		string path = Path.Combine (_folder ?? string.Empty, _filename ?? string.Empty);
		if (!Path.IsPathRooted (path)) path = "/" + path;
		if (!File.Exists (path)) {
			if (showErrors) Debug.LogError ("[AVProWindowsMedia] Movie not found at " + path);
			return false;
		}
		MovieInstance = new Instance { Path = path };
		return true;
	}
}

public class AVProWindowsMediaGUIDisplay : MonoBehaviour
{
	public AVProWindowsMediaMovie _movie;
	public ScaleMode _scaleMode = ScaleMode.ScaleToFit;
	public bool _fullScreen = true, _alphaBlend;
	public int _depth;
	public Color _color = Color.white;
	public float _x, _y, _width = 1f, _height = 1f;
	public bool blackoutBackground;

	/// <summary>The movie's rectangle on screen, in pixels.</summary>
	public Rect GetRect ()
	{
		if (_fullScreen) return new Rect (0, 0, Screen.width, Screen.height);
		return new Rect (_x * Screen.width, _y * Screen.height, _width * Screen.width, _height * Screen.height);
	}

	public void OnGUI () { }
}
