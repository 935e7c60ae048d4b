/*
 * End-to-end tests of program execution: strips are built on the canvas by dragging tiles out and
 * snapping each onto the previous one's right attach point, then run against a simulated hub, the
 * display pane and the audio sources. StartWithHub gives each test a fresh user with the first
 * detected hub connected, and Strip does the building. The tests cover motors, lights, display
 * arithmetic, loops with counts or sensor conditions, key and message starts over local UDP, wait
 * blocks on tilt, distance and sound, and the stop button. WriteTone generates the PCM WAV files
 * that stand in for microphone input here and in the media tests.
 */
using System.Linq;
using UnityEngine;
using Managers;
using Model;
using UI;
using Views;
using LegoDeviceSDK.Wrapper;
using Xunit;

/// <summary>Running the strips built on the canvas: each block does its work on the simulated hub, the display and the speaker.</summary>
public class ProgramTests
{
	/// <summary>
	/// Reads the first hub from the device SDK each time it is used, so it reflects whatever hub is
	/// connected when it is called.
	/// </summary>
	static SimulatedHub Hub { get { return LegoDeviceSDK.Wrapper.LegoDeviceSDK.Instance.Hubs[0]; } }

	/// <summary>Starts the program, connects the hub through the connection dialog and closes the dialog.</summary>
	public static void StartWithHub ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		// Connects without first accepting the licence: the connection panel is used straight
		// after startup.
		Harness.Click (ConnectionCenterPanel.Instance.ConnectPanelButton);
		Harness.Frames (3);
		// Tapping the detected device connects it, and tapping beside the dialog closes it.
		Harness.Tap (Harness.Find<DetectedDevice> ().gameObject);
		Harness.Frames (3);
		Harness.TapBeside ();
		Harness.Frames (10);
	}

	/// <summary>Builds a strip from the tiles named, left to right, starting at the point.</summary>
	public static InstructionBlockView[] Strip (Vector2 at, params string[] tiles)
	{
		var blocks = new System.Collections.Generic.List<InstructionBlockView> ();
		foreach (string tile in tiles) {
			// Every tile is dragged to the same spot and then moved, so the drop point itself
			// never decides where a block ends up.
			var block = CanvasTests.DragOut<InstructionBlockView> (tile, new Vector2 (1700, 900));
			// The first block goes to the requested point; each later one snaps to the previous
			// block's right attach point, so the returned array is in execution order.
			if (blocks.Count > 0) CanvasSnapTests.Move (block, blocks.Last ().RightAttachPoint.position);
			else CanvasSnapTests.Move (block, at);
			blocks.Add (block);
		}
		return blocks.ToArray ();
	}

	[Fact]
	public void TappingTheStartBlockRunsTheMotorTheLightAndTheDisplayThenStops ()
	{
		StartWithHub ();
		var strip = Strip (new Vector2 (300, 800), "Start", "MotorOnFor", "Light", "Display", "PlaySound");
		// Light's parameter sets the colour index that the port checked below must show.
		strip[2].Instruction.Parameter.Value = "9";
		Harness.Tap (strip[0].gameObject);
		// RunFor polls for up to the given seconds until the condition holds, so these checks wait
		// for execution rather than for a fixed time.
		Assert.True (Harness.RunFor (4, () => Hub[0].Power > 0));
		Assert.Equal (80, Hub[0].Power);
		Harness.Frames (2);
		Assert.Equal ("8", Harness.Find<ConnectedHubPanel> ().PortOneValueLabel.text);
		Assert.True (Harness.RunFor (3, () => Hub[50].ColorIndex == 9));
		Assert.Equal (3, Hub[0].Direction);
		Assert.True (Harness.RunFor (3, () => DisplayPaneModel.Instance.Label == "123"));
		Assert.True (Harness.RunFor (3, () => Object.FindObjectsOfType<AudioSource> ().Any (s => s.clip && s.clip.name == "1")));
		// The light returns to the port's default colour and the strip stops once its last block
		// has run.
		Assert.True (Harness.RunFor (3, () => Hub[50].ColorIndex == SimulatedPort.DefaultColorIndex));
		Assert.False (strip[0].Instruction.IsStripExecuting ());
	}

	[Fact]
	public void TheDisplayBlocksComputeOnTheLabelRepeatCountsItsRoundsAndTheMotorStops ()
	{
		StartWithHub ();
		var strip = Strip (new Vector2 (300, 800), "Start", "Display", "DisplayAdd", "DisplayAdd", "DisplayResize", "DisplayBackground");
		var motor = CanvasTests.DragOut<InstructionBlockView> ("MotorPower", new Vector2 (1600, 900));
		// The motor power block is placed on Start's right attach point, ahead of Display, so the
		// motor runs at 80 before the display blocks.
		CanvasSnapTests.Move (motor, strip[0].RightAttachPoint.position);
		strip[1].Instruction.Parameter.Value = "10";
		strip[2].Instruction.Parameter.Value = "5";
		// Two taps cycle the second add block's mode, turning it into a multiplication, which the
		// test checks after the run.
		Harness.Tap (strip[3].gameObject);
		Harness.Tap (strip[3].gameObject);
		strip[3].Instruction.Parameter.Value = "3";
		// One tap on the resize block selects its larger mode, which makes the display fullscreen.
		Harness.Tap (strip[4].gameObject);
		var loop = CanvasTests.DragOut<LoopBlockView> ("Repeat", new Vector2 (1600, 900));
		CanvasSnapTests.Move (loop, strip[5].RightAttachPoint.position);
		var add = CanvasTests.DragOut<InstructionBlockView> ("DisplayAdd", new Vector2 (1600, 900));
		CanvasSnapTests.Move (add, loop.InnerAttachPoint.position);
		var rounds = CanvasTests.DragOut<ParameterBlockView> ("NumberInput", new Vector2 (1600, 500));
		CanvasSnapTests.Move (rounds, loop.BottomAttachPoint.position);
		// A number block under the loop's bottom attach point gives the loop its round count.
		rounds.Parameter.Value = "4";
		add.Instruction.Parameter.Value = "1";
		var off = CanvasTests.DragOut<InstructionBlockView> ("MotorOff", new Vector2 (1600, 400));
		CanvasSnapTests.Move (off, loop.RightAttachPoint.position);
		// The motor-off block must follow the loop itself, not the block inside it.
		Assert.Same (off.Instruction, loop.Instruction.NextInstruction);

		Harness.Tap (strip[0].gameObject);
		Assert.True (Harness.RunFor (4, () => Hub[0].Power == 80));
		// The motor stops after the loop's last round.
		Assert.True (Harness.RunFor (5, () => Hub[0].Power == 0));
		// The label is 10 + 5 = 15, × 3 = 45, then + 1 for each of the 4 rounds = 49.
		Assert.Equal ("49", DisplayPaneModel.Instance.Label);
		Assert.True (Harness.RunFor (5, () => !strip[0].Instruction.IsStripExecuting () && Harness.Logged ("Execution Started")));
		Assert.Equal ("DisplayMultiplication", strip[3].Instruction.Mode);
		Assert.Equal ("10", DisplayPaneModel.Instance.ImageId);
		Assert.Equal ("DisplayLarger", strip[4].Instruction.Mode);
		Assert.True (DisplayPaneModel.Instance.IsFullscreen);
		Assert.Equal (0, Hub[0].Power);
		Assert.Equal (3, Hub[0].Direction);
	}

	[Fact]
	public void TheStopButtonStopsEveryStripAndItsMotors ()
	{
		StartWithHub ();
		var strip = Strip (new Vector2 (300, 800), "Start", "MotorPower", "Light");
		var forever = CanvasTests.DragOut<LoopBlockView> ("Repeat", new Vector2 (1600, 900));
		CanvasSnapTests.Move (forever, strip[2].RightAttachPoint.position);
		var count = CanvasTests.DragOut<InstructionBlockView> ("DisplayAdd", new Vector2 (1600, 900));
		CanvasSnapTests.Move (count, forever.InnerAttachPoint.position);
		// Two strips on one key play the same sound at once.
		Strip (new Vector2 (300, 550), "StartOnKeyPress", "PlaySound");
		Strip (new Vector2 (300, 350), "StartOnKeyPress", "PlaySound");
		Harness.Tap (strip[0].gameObject);
		// The Repeat block has no count here, so it keeps adding to the label; reaching 3 shows
		// the loop has started.
		Assert.True (Harness.RunFor (4, () => DisplayPaneModel.Instance.Label == "3"));
		Assert.Equal (80, Hub[0].Power);
		// Character 'A' is the key the key-start strips wait for in their default setting, as the
		// key test below also shows.
		Event.Enqueue (new Event { type = EventType.KeyDown, character = 'A' });
		Assert.True (Harness.RunFor (4, () => Object.FindObjectsOfType<AudioSource> ().Count (s => s.isPlaying && s.name == "One shot audio") == 2));

		Harness.Click (Harness.Find<StopExecutionButton> ().ButtonStop);
		Harness.Frames (2);
		Assert.DoesNotContain (Object.FindObjectsOfType<AudioSource> (), s => s.isPlaying && s.name == "One shot audio");
		Assert.True (Harness.RunFor (4, () => Hub[0].Power == 0 && !strip[0].Instruction.IsStripExecuting ()));
		Assert.True (Harness.RunFor (4, () => Hub[50].ColorIndex == SimulatedPort.DefaultColorIndex));
		string rounds = DisplayPaneModel.Instance.Label;
		Harness.RunFor (1);
		// The label does not change over another second, proving the endless loop was stopped and
		// not just the motor.
		Assert.Equal (rounds, DisplayPaneModel.Instance.Label);
	}

	[Fact]
	public void AKeyStartsTheStripsWaitingForIt ()
	{
		StartWithHub ();
		var strip = Strip (new Vector2 (300, 800), "StartOnKeyPress", "MotorThisWay");
		// A different key must not start the strip, so the motor stays at zero until 'A' arrives.
		Event.Enqueue (new Event { type = EventType.KeyDown, character = 'B' });
		Harness.Frames (3);
		Assert.Equal (0, Hub[0].Power);
		Event.Enqueue (new Event { type = EventType.KeyDown, character = 'A' });
		Assert.True (Harness.RunFor (4, () => Hub[0].Power > 0));
	}

	[Fact]
	public void ASentMessageStartsTheStripsWaitingForItHereAndFromAnotherInstance ()
	{
		StartWithHub ();
		var sender = Strip (new Vector2 (300, 900), "Start", "SendMessage");
		var receiver = Strip (new Vector2 (300, 500), "StartOnMessage", "Light");
		receiver[1].Instruction.Parameter.Value = "7";
		// The message holds quotes and brackets, so the escaping in the sent JSON is tested as
		// well as the match between sender and receiver.
		sender[1].Instruction.Parameter.Value = receiver[0].Instruction.Parameter.Value = "say \"hi\" [1]";
		Harness.RunFor (1.2);
		using (var network = new System.Net.Sockets.UdpClient ()) {
			// Address reuse lets this socket bind to the same UDP port the app uses for messages,
			// so the test can read what the app broadcasts.
			network.Client.SetSocketOption (System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, true);
			network.Client.Bind (new System.Net.IPEndPoint (System.Net.IPAddress.Any, 61557));
			// A four-second receive timeout keeps Receive from blocking forever if no packet
			// arrives.
			network.Client.ReceiveTimeout = 4000;
			Harness.Tap (sender[0].gameObject);
			Assert.True (Harness.RunFor (4, () => Hub[50].ColorIndex == 7));
			System.Net.IPEndPoint from = null;
			// The received packet carries the message text with its quotes escaped as JSON.
			Assert.Contains ("\"message\" : \"say \\\"hi\\\" [1]\"}", System.Text.Encoding.UTF8.GetString (network.Receive (ref from)));
		}
		Assert.True (Harness.RunFor (3, () => Hub[50].ColorIndex == SimulatedPort.DefaultColorIndex));

		receiver[1].Instruction.Parameter.Value = "6";
		using (var other = new System.Net.Sockets.UdpClient ()) {
			// A packet with a new guid, as another instance would send, carrying the same message;
			// the receiver's changed colour shows it started from the network.
			byte[] package = System.Text.Encoding.UTF8.GetBytes ("{\"guid\": \"" + System.Guid.NewGuid () + "\", \"extra\": {}, \"timestamp\": \"{now}\", \"message\": \"say \\\"hi\\\" [1]\"}");
			other.Send (package, package.Length, "127.0.0.1", 61557);
		}
		Assert.True (Harness.RunFor (3, () => Hub[50].ColorIndex == 6));
	}

	[Fact]
	public void WaitBlocksAndLoopsWaitForTheTiltAndTheDistanceAskedFor ()
	{
		StartWithHub ();
		var tiltStrip = Strip (new Vector2 (300, 900), "Start", "WaitFor", "MotorThisWay");
		var tilt = CanvasTests.DragOut<ParameterBlockView> ("TiltSensorNeutral", new Vector2 (1600, 500));
		CanvasSnapTests.Move (tilt, tiltStrip[1].BottomAttachPoint.position);
		// Each tap cycles the sensor block's mode; the loop stops once the wanted mode is reached
		// and caps the taps at six so it ends even if that mode never appears.
		for (int i = 0; i < 6 && tilt.Parameter.Mode != "TiltSensorLeft"; i++) Harness.Tap (tilt.gameObject);
		Harness.Tap (tiltStrip[0].gameObject);
		Harness.RunFor (0.5);
		// While the hub is not tilted the wait block holds the strip, so the motor stays off.
		Assert.Equal (0, Hub[0].Power);
		Hub[1].Tilt (7);
		Assert.True (Harness.RunFor (4, () => Hub[0].Power > 0));

		Harness.Click (Harness.Find<StopExecutionButton> ().ButtonStop);
		// The sensor on port 1 is swapped for a motion sensor so the distance wait can be tested;
		// RunFor lets the app take in the change.
		Hub.Attach (1, ZenvaRio.IOType.LEIOTypeMotionSensor);
		Harness.RunFor (1.2);
		var distanceStrip = Strip (new Vector2 (300, 500), "Start", "WaitFor", "MotorThatWay");
		var distance = CanvasTests.DragOut<ParameterBlockView> ("MotionSensor", new Vector2 (1600, 500));
		CanvasSnapTests.Move (distance, distanceStrip[1].BottomAttachPoint.position);
		for (int i = 0; i < 4 && distance.Parameter.Mode != "DistanceSensorDefault"; i++) Harness.Tap (distance.gameObject);
		Assert.Equal (0, Hub[0].Power);
		Harness.Tap (distanceStrip[0].gameObject);
		Harness.RunFor (0.5);
		Assert.Equal (0, Hub[0].Power);
		// A distance reading of 3 satisfies the distance condition, so the waiting strip continues
		// to its motor block.
		Hub[1].SetDistance (3);
		Assert.True (Harness.RunFor (4, () => Hub[0].Power > 0));

		Harness.Click (Harness.Find<StopExecutionButton> ().ButtonStop);
		// The tilt sensor is put back so the loop below can end on a tilt.
		Hub.Attach (1, ZenvaRio.IOType.LEIOTypeTiltSensor);
		Harness.RunFor (1.2);
		var untilStrip = Strip (new Vector2 (900, 700), "Start");
		var loop = CanvasTests.DragOut<LoopBlockView> ("Repeat", new Vector2 (1600, 900));
		CanvasSnapTests.Move (loop, untilStrip[0].RightAttachPoint.position);
		var inside = CanvasTests.DragOut<InstructionBlockView> ("DisplayAdd", new Vector2 (1600, 900));
		CanvasSnapTests.Move (inside, loop.InnerAttachPoint.position);
		var until = CanvasTests.DragOut<ParameterBlockView> ("TiltSensorNeutral", new Vector2 (1600, 500));
		CanvasSnapTests.Move (until, loop.BottomAttachPoint.position);
		// A sensor block under the loop makes it repeat until the condition is met instead of a
		// fixed number of rounds.
		for (int i = 0; i < 6 && until.Parameter.Mode != "TiltSensorForward"; i++) Harness.Tap (until.gameObject);
		Harness.Tap (untilStrip[0].gameObject);
		Harness.RunFor (1);
		Assert.True (untilStrip[0].Instruction.IsStripExecuting ());
		Hub[1].Tilt (9);
		// Tilting forward ends the loop, and with nothing after it the strip finishes.
		Assert.True (Harness.RunFor (4, () => !untilStrip[0].Instruction.IsStripExecuting ()));
	}

	[Fact]
	public void AWaitForSoundEndsWhenTheMicrophoneHearsALoudSound ()
	{
		string home = Harness.FreshUser ();
		string loud = System.IO.Path.Combine (home, "loud.wav");
		// A 0.9 amplitude tone is loud enough to end a wait-for-sound block.
		WriteTone (loud, 0.9f);
		System.Environment.SetEnvironmentVariable ("MICROPHONE_WAV", loud);
		try {
			Harness.Start ();
			Harness.Click (Harness.Find<StartupManager> ().SubmitButton);
			Harness.Frames (3);
			LobbyTests.NewProject ();
			var strip = Strip (new Vector2 (300, 800), "Start", "WaitFor", "DisplayBackground");
			var sound = CanvasTests.DragOut<ParameterBlockView> ("SoundSensorInput", new Vector2 (1600, 500));
			CanvasSnapTests.Move (sound, strip[1].BottomAttachPoint.position);
			Harness.Tap (strip[0].gameObject);
			// The display background block after the wait runs only once the sound is heard, so
			// its image ID shows the wait ended.
			Assert.True (Harness.RunFor (3, () => DisplayPaneModel.Instance.ImageId == "10"));
			Assert.True (MicrophoneController.Instance.MicrophoneModel.Volume >= 8);
		} finally {
			System.Environment.SetEnvironmentVariable ("MICROPHONE_WAV", null);
		}
	}

	/// <summary>Seconds of a tone at the amplitude, as 16-bit PCM: what a person says into the microphone.</summary>
	public static void WriteTone (string path, float amplitude, int seconds = 1)
	{
		// Writes a 44-byte RIFF/WAVE header for mono 16-bit PCM at 28000 samples per second, then
		// a 440 cycles per second sine; with seconds = 6 the data is 28000 × 2 × 6 = 336000 bytes
		// and the RIFF size field is 336036.
		const int rate = 28000;
		using (var w = new System.IO.BinaryWriter (System.IO.File.Create (path))) {
			w.Write (System.Text.Encoding.ASCII.GetBytes ("RIFF")); w.Write (36 + rate * 2 * seconds); w.Write (System.Text.Encoding.ASCII.GetBytes ("WAVEfmt "));
			// Format chunk: size 16, format 1 (PCM), 1 channel, the sample rate, the byte rate
			// (rate × 2), block align 2 and 16 bits per sample.
			w.Write (16); w.Write ((short)1); w.Write ((short)1); w.Write (rate); w.Write (rate * 2); w.Write ((short)2); w.Write ((short)16);
			w.Write (System.Text.Encoding.ASCII.GetBytes ("data")); w.Write (rate * 2 * seconds);
			// Amplitude scales the full 16-bit range, so 0.9 gives peaks near 29490.
			for (int i = 0; i < rate * seconds; i++) w.Write ((short)(amplitude * 32767 * System.Math.Sin (i * 2 * System.Math.PI * 440 / rate)));
		}
	}
}
