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
	static SimulatedHub Hub { get { return LegoDeviceSDK.Wrapper.LegoDeviceSDK.Instance.Hubs[0]; } }

	/// <summary>Starts the program, connects the hub through the connection dialog and closes the dialog.</summary>
	public static void StartWithHub ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		ConnectionCenterPanel.Instance.ConnectPanelButton.onClick.Invoke ();
		Harness.Frames (3);
		Harness.Tap (Harness.Find<DetectedDevice> ().gameObject);
		Harness.Frames (3);
		DialogManager.Instance.BackgroundPressed ();
		Harness.Frames (10);
	}

	/// <summary>Builds a strip from the tiles named, left to right, starting at the point.</summary>
	public static InstructionBlockView[] Strip (Vector2 at, params string[] tiles)
	{
		var blocks = new System.Collections.Generic.List<InstructionBlockView> ();
		foreach (string tile in tiles) {
			var block = CanvasTests.DragOut<InstructionBlockView> (tile, new Vector2 (1700, 900));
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
		strip[2].Instruction.Parameter.Value = "9";
		Harness.Tap (strip[0].gameObject);
		Assert.True (Harness.RunFor (1, () => Hub[0].Power > 0));
		Assert.Equal (80, Hub[0].Power);
		Assert.True (Harness.RunFor (3, () => Hub[50].ColorIndex == 9));
		Assert.Equal (3, Hub[0].Direction);
		Assert.True (Harness.RunFor (3, () => DisplayPaneModel.Instance.Label == "123"));
		Assert.True (Harness.RunFor (3, () => Object.FindObjectsOfType<AudioSource> ().Any (s => s.clip && s.clip.name == "1")));
		Assert.True (Harness.RunFor (3, () => Hub[50].ColorIndex == SimulatedPort.DefaultColorIndex));
		Assert.False (strip[0].Instruction.IsStripExecuting ());
	}
}
