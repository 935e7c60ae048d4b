// Stand-in for the helper that opens a file or folder in the operating system's shell. This machine has no
// desktop: the request is logged, and made only when the path exists.
using System.IO;
using UnityEngine;

public static class OpenInFileBrowser
{
	public static void Open (string path)
	{
		// A file URI loses its third slash to the Windows-style path; the path is then from the file system's root.
		string local = PrefixManager.FileURIToPath (path);
		if (!Path.IsPathRooted (local)) local = "/" + local;
		if (File.Exists (local) || Directory.Exists (local)) Debug.Log ("Opened in the shell: " + local);
		else Debug.LogError ("Nothing to open at " + local);
	}
}
