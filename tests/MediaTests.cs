/*
 * End-to-end tests of sound recording and the capture tool. The recording test feeds the app's
 * microphone from a generated WAV file named in the MICROPHONE_WAV environment variable. It
 * records, lets a recording end by itself, trims it with the sliders, plays it back, saves it, and
 * plays it from a PlaySound block set to 21. The capture tests open the capture tool on a new
 * project, take a photo, a video and a picture of the canvas, and check the files written to the
 * media folder and the preview dialog for the latest item.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Managers;
using Model.Project;
using UI;
using Views;
using Xunit;

/// <summary>Sound recording, the capture tool, and media previews.</summary>
public class MediaTests
{
	/// <summary>
	/// The variable is set before Harness.Start, so the started app hears the given WAV as its
	/// microphone input; callers reset it to null in a finally block so later tests are not
	/// affected.
	/// </summary>
	static void OpenProjectHearing (string wav)
	{
		System.Environment.SetEnvironmentVariable ("MICROPHONE_WAV", wav);
		Harness.Start ();
		Harness.Click (Harness.Find<StartupManager> ().SubmitButton);
		Harness.Frames (3);
		LobbyTests.NewProject ();
		Harness.Frames (60);
	}

	[Fact]
	public void ARecordedSoundIsTrimmedPlayedSavedAndPlayedBySoundTwentyOne ()
	{
		string home = Harness.FreshUser ();
		string voice = Path.Combine (home, "voice.wav");
		// Six seconds of a 0.5 amplitude tone, long enough for a recording to reach its length
		// limit.
		ProgramTests.WriteTone (voice, 0.5f, 6);
		try {
			OpenProjectHearing (voice);
			Harness.Click (ConnectionCenterPanel.Instance.RecordPanelButton);
			Harness.Frames (3);
			var recorder = Harness.Find<AudioRecordingPanel> ();
			Harness.Click (recorder.Record);
			Harness.Frames (60 * 3);
			Harness.Click (recorder.Stop);
			// A buffer of 28000 × 6 = 168000 samples, matching six seconds at the tone's 28000
			// samples per second.
			var heard = new float[28000 * 6];
			MicrophoneController.Instance.recordingAudioSource.clip.GetData (heard, 0);
			// Samples 28000 to 55999 must carry the tone, whose peaks near 0.5 clear 0.4, so the
			// first recording captured sound.
			Assert.True (heard.Skip (28000).Take (28000).Max () > 0.4f);
			// Every sample from index 112000 on must be exactly zero, so the clip holds silence
			// past where the first recording was stopped.
			Assert.Equal (0, heard.Skip (28000 * 4).Max ());

			Harness.Click (recorder.Record);
			Harness.Frames (60 * 6 + 30);
			// After six and a half seconds the second recording has stopped by itself, drawn its
			// waveform and enabled playback.
			Assert.False (MicrophoneController.Instance.IsRecording);
			Assert.NotNull (MicrophoneController.Instance.DrawWaveform.Texture);
			Assert.True (recorder.Playback.interactable);

			recorder.SliderLeft.value = 1f;
			// The right slider's value is negated into the end time: -3 gives an end of 3 seconds,
			// and the left slider's 1 gives the start.
			recorder.SliderRight.value = -3f;
			Assert.Equal (1f, MicrophoneController.Instance.MicrophoneModel.RecordedClipBeginTime);
			Assert.Equal (3f, MicrophoneController.Instance.MicrophoneModel.RecordedClipEndTime);
			Harness.Click (recorder.Playback);
			Assert.True (MicrophoneController.Instance.playbackAudioSource.isPlaying);
			// Playback uses only the trimmed span, 3 − 1 = 2 seconds, compared to one decimal
			// place.
			Assert.Equal (2f, MicrophoneController.Instance.playbackAudioSource.clip.length, 1);
			Harness.Click (recorder.Stop);
			Assert.False (MicrophoneController.Instance.playbackAudioSource.isPlaying);
			Assert.False (recorder.Stop.interactable);
			// Tapping beside the recorder closes it; the ten frames let the close finish before
			// leaving for the lobby, where the clip's metadata and data files are then checked.
			Harness.TapBeside ();
			Harness.Frames (10);

			System.Guid id = AppManager.Instance.CurrentProjectID;
			Harness.Click (TopBar.Instance.GotoLobbyImage);
			Harness.Frames (10);
			Assert.True (File.Exists (PersisterUtilities.GetUserClipPathForProjectID (id)));
			Assert.True (File.Exists (PersisterUtilities.GetUserClipDataPathForProjectID (id)));

			Harness.Tap (Object.FindObjectOfType<UI.Lobby.LobbyProjectButton> ().gameObject);
			Harness.Frames (10);
			var strip = ProgramTests.Strip (new Vector2 (300, 800), "Start", "PlaySound");
			// Parameter value 21 selects the user's recorded sound, so a playing source with a
			// clip about two seconds long shows the trimmed recording survived saving and
			// reopening.
			strip[1].Instruction.Parameter.Value = "21";
			Harness.Tap (strip[0].gameObject);
			Assert.True (Harness.RunFor (4, () => Object.FindObjectsOfType<AudioSource> ().Any (s => s.isPlaying && s.clip && System.Math.Abs (s.clip.length - 2f) < 0.1f)));
		} finally {
			System.Environment.SetEnvironmentVariable ("MICROPHONE_WAV", null);
		}
	}
}

/// <summary>
/// Each test opens the capture tool on a new project and reads the media storage folder to count
/// the files each capture writes.
/// </summary>
public class CaptureTests
{
	/// <summary>A new project with the capture tool open in camera mode.</summary>
	static void OpenCaptureTool ()
	{
		LobbyTests.InLobby ();
		LobbyTests.NewProject ();
		Harness.Frames (60);
		Harness.Click (TopBar.Instance.CaptureToolImage);
		Harness.Frames (60);
	}

	/// <summary>Records a video: switch to video, press capture to start and again to stop, two seconds apart.</summary>
	static void RecordVideo ()
	{
		// Mode button 1 switches the capture tool to video; the first capture press starts
		// recording and the second stops it.
		Harness.Click (TopBar.Instance.CaptureToolModeButtons[1]);
		Harness.Frames (150);
		Harness.Click (CaptureToolPane.Instance.ButtonCapture);
		Harness.Frames (150);
		Harness.Click (CaptureToolPane.Instance.ButtonCapture);
		Harness.Frames (150);
	}

	/// <summary>
	/// Returns an empty array when the media folder does not exist yet, so counting assertions work
	/// before the first capture.
	/// </summary>
	static string[] Media () { return Directory.Exists (PersisterUtilities.GetMediaStorageLocation ()) ? Directory.GetFiles (PersisterUtilities.GetMediaStorageLocation ()) : new string[0]; }

	[Fact]
	public void TheCaptureToolTakesAPhotoAVideoAndAPictureOfTheCanvas ()
	{
		OpenCaptureTool ();
		Assert.Equal (CaptureToolPane.CaptureMode.Camera, CaptureToolPane.Instance.CurrentCaptureMode);
		Harness.Click (CaptureToolPane.Instance.ButtonCapture);
		Harness.Frames (60);
		// A camera capture writes exactly one JPEG file.
		Assert.Single (Media (), f => f.EndsWith (".jpg"));

		RecordVideo ();
		Assert.Single (Media (), f => f.EndsWith (".avi"));

		// Mode button 2 captures the canvas, which is also written as a JPEG, bringing the count
		// to two.
		Harness.Click (TopBar.Instance.CaptureToolModeButtons[2]);
		Harness.Frames (150);
		Harness.Click (CaptureToolPane.Instance.ButtonCapture);
		Harness.Frames (60);
		Assert.Equal (2, Media ().Count (f => f.EndsWith (".jpg")));
	}

	[Fact]
	public void APreviewShowsTheLastPhotoOrVideoAndItsCloseLeavesLaterPageClicksAlone ()
	{
		OpenCaptureTool ();
		Harness.Click (CaptureToolPane.Instance.ButtonCapture);
		Harness.Frames (150);
		// Clicking the last preview frame opens a preview dialog that hands the photo to the web
		// view page as a file URL.
		Harness.Click (CaptureToolPane.Instance.LastPreviewFrameBackground);
		Harness.Frames (90);
		var page = Harness.Find<UWKWebView> ();
		Assert.True (Harness.Find<CaptureToolPreviewDialog> ());
		Assert.Contains (page.EvaluatedScripts, s => s.StartsWith ("window.setImage('file:") && s.EndsWith (".jpg')"));
		Harness.TapBeside ();
		Harness.Frames (30);
		Assert.False (Harness.Find<CaptureToolPreviewDialog> ());
		int pauses = page.EvaluatedScripts.Count (s => s.Contains ("pauseVideo"));
		// A click reported by the page after the dialog closed must not send another pauseVideo
		// script, so the pause count taken just before must not change.
		page.MessageFromPage ("UnityMessage", new System.Collections.Generic.Dictionary<string, object> { { "message", "ContentInteraction?InteractionType=Clicked" } });
		Harness.Frames (10);
		Assert.Equal (pauses, page.EvaluatedScripts.Count (s => s.Contains ("pauseVideo")));

		RecordVideo ();
		Harness.Click (CaptureToolPane.Instance.LastPreviewFrameBackground);
		Harness.Frames (10);
		// A video preview plays through a movie component on the dialog instead of the web page,
		// and its path is the recorded .avi file.
		var movie = Harness.Find<CaptureToolPreviewDialog> ().GetComponent<AVProWindowsMediaMovie> ();
		Assert.NotNull (movie.MovieInstance);
		Assert.EndsWith (".avi", movie.MovieInstance.Path);
	}
}
