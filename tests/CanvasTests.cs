/*
 * The tests drive the canvas only through the pointer events Harness sends, and each one starts
 * from a fresh user. DragOut is the shared way to create blocks: it drags from a palette tile and
 * picks out the one new block of the requested type by comparing against a snapshot.
 * CanvasSnapTests.Move then drags existing blocks onto attach points. The asserts read the
 * instruction model (NextInstruction, loop contents, parameters) together with the view hierarchy.
 * CanvasEditingTests taps, long-presses and types into blocks to check each parameter's editor,
 * deletion on the palette, comment sizing, port addressing and panning.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Managers;
using Model;
using UI;
using Views;
using Xunit;

/// <summary>Building programs on the canvas with the pointer: the palette, dragging, snapping, deleting and editing blocks.</summary>
public class CanvasTests
{
	/// <summary>
	/// Single throws when no tile or more than one tile has the name, so a misnamed tile fails the
	/// test at once.
	/// </summary>
	static PaletteView Tile (string name) { return Object.FindObjectsOfType<PaletteView> ().Single (v => v.name == name); }

	/// <summary>Drags a tile out of the palette to a point on the canvas, as the user would; returns the new block.</summary>
	public static T DragOut<T> (string tile, Vector2 to) where T : BlockView
	{
		// The snapshot lets the last line tell the new block apart from blocks of the same type
		// already on the canvas.
		var before = Object.FindObjectsOfType<T> ().ToList ();
		Vector2 from = Tile (tile).transform.position;
		// The drag goes to the palette panel, starting on the tile: first 150 up, then to 20 below
		// the target, then onto it. Harness.Drag sends a drag event and runs a frame at each of
		// those three points.
		Harness.Drag (Harness.Find<PalettePanel> ().gameObject, from, from + new Vector2 (0, 150), to - new Vector2 (0, 20), to);
		// Single throws if the drop made no new block of type T, or more than one.
		return Object.FindObjectsOfType<T> ().Single (v => !before.Contains (v));
	}

	static void Open ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		Harness.Frames (5);
	}

	[Fact]
	public void ThePaletteHoldsATilePerBlockType ()
	{
		Open ();
		PaletteView[] tiles = Object.FindObjectsOfType<PaletteView> ();
		// Twenty-five tiles, each at its own x position, with the leftmost within the first 100
		// units.
		Assert.Equal (25, tiles.Length);
		Assert.Contains (tiles, t => t.name == "Repeat" && t.InstructionTypeDefinition.InstructionType == InstructionType.Repeat);
		// The comment tile is the one tile with neither an instruction definition nor a parameter
		// definition.
		Assert.Contains (tiles, t => t.name == "CommentBlock" && t.InstructionTypeDefinition == null && t.ParameterTypeDefinition == null);
		Assert.Equal (25, tiles.Select (t => t.transform.position.x).Distinct ().Count ());
		Assert.InRange (tiles.Min (t => t.transform.position.x), 0, 100);
	}

	[Fact]
	public void DraggingATileOutMakesABlockWithItsDefaultParameter ()
	{
		Open ();
		var block = DragOut<InstructionBlockView> ("MotorOnFor", new Vector2 (600, 600));
		Assert.Equal (InstructionType.MotorOnFor, block.Instruction.InstructionTypeDefinition.InstructionType);
		// The new block already carries a parameter, and that parameter's view hangs under the
		// block's bottom attach point.
		Assert.NotNull (block.Instruction.Parameter);
		Assert.Same (block.Instruction.Parameter.View.transform.parent, block.BottomAttachPoint);
		Assert.Same (ProgrammingCanvas.Instance.Content.transform, block.Transform ().parent);
		// After the drop no view is still listed as dragged, and the scroll content stays at y 0,
		// so the drag did not scroll the canvas.
		Assert.Empty (ViewManager.CurrentlyDraggedViews);
		Assert.Equal (0, Harness.Find<CustomScrollRect> ().content.anchoredPosition.y);
	}
}
public class CanvasSnapTests
{
	/// <summary>Drags a block on the canvas by its position to the target.</summary>
	public static void Move (BlockView block, Vector2 to)
	{
		// The drag runs from the block's position through the midpoint to the target, giving two
		// drag events with a frame after each.
		Vector2 from = block.Position ();
		Harness.Drag (block.gameObject, from, Vector2.Lerp (from, to, 0.5f), to);
	}

	[Fact]
	public void BlocksSnapIntoStripsLoopsAndUnderInstructions ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		Harness.Frames (5);
		var start = CanvasTests.DragOut<InstructionBlockView> ("Start", new Vector2 (300, 900));
		var motor = CanvasTests.DragOut<InstructionBlockView> ("MotorOff", new Vector2 (900, 700));
		// Dropping on the start block's right attach point makes the motor its NextInstruction,
		// and the drop leaves the motor with no snapping strips.
		Move (motor, start.RightAttachPoint.position);
		Assert.Same (motor.Instruction, start.Instruction.NextInstruction);
		Assert.Empty (motor.Snap.SnappingStrips);

		var light = CanvasTests.DragOut<InstructionBlockView> ("Light", new Vector2 (900, 400));
		var wait = CanvasTests.DragOut<InstructionBlockView> ("WaitFor", new Vector2 (500, 400));
		// A drop 150 left of the light block puts the wait block in front of it, so the light
		// becomes the wait's next instruction.
		Move (wait, light.Position () - new Vector3 (150, 0));
		Assert.Same (light.Instruction, wait.Instruction.NextInstruction);

		var loop = CanvasTests.DragOut<LoopBlockView> ("Repeat", new Vector2 (1200, 900));
		// Moving the light into the loop's inner slot takes it out of the wait's chain: it becomes
		// the loop's leftmost inner instruction, and the wait is left with no next instruction.
		Move (light, loop.InnerAttachPoint.position);
		var repeat = (LoopInstruction)loop.Instruction;
		Assert.Same (light.Instruction, repeat.LeftMostInstructionInsideLoop);
		Assert.Contains (light.Instruction, repeat.GetAllInstructionsInStrip ());
		Assert.Null (wait.Instruction.NextInstruction);

		var number = CanvasTests.DragOut<ParameterBlockView> ("NumberInput", new Vector2 (1500, 500));
		// A parameter block dropped on an instruction's bottom attach point becomes that
		// instruction's parameter and is reparented under the point.
		Move (number, wait.BottomAttachPoint.position);
		Assert.Same (number.Parameter, wait.Instruction.Parameter);
		Assert.Same (wait.BottomAttachPoint, number.transform.parent);

		var around = CanvasTests.DragOut<LoopBlockView> ("Repeat", new Vector2 (1500, 900));
		// A loop dropped 60 left of an existing block wraps it: the wait becomes the loop's first
		// inner instruction, and its view moves under the loop's inner attach point.
		Move (around, wait.Position () - new Vector3 (60, 0));
		Assert.Same (wait.Instruction, ((LoopInstruction)around.Instruction).LeftMostInstructionInsideLoop);
		Assert.Same (around.InnerAttachPoint, wait.Transform ().parent);

		// Start > Repeat 2 [Light > MotorOnFor] > MotorOff, each dropped where it is drawn: after the loop's right end, in its slot, after the block inside.
		var first = CanvasTests.DragOut<InstructionBlockView> ("Start", new Vector2 (100, 650));
		var twice = CanvasTests.DragOut<LoopBlockView> ("Repeat", new Vector2 (1200, 650));
		Move (twice, first.RightAttachPoint.position);
		var rounds = CanvasTests.DragOut<ParameterBlockView> ("NumberInput", new Vector2 (1500, 300));
		// The number block fills the loop's bottom slot as its parameter.
		Move (rounds, twice.BottomAttachPoint.position);
		var off = CanvasTests.DragOut<InstructionBlockView> ("MotorOff", new Vector2 (1500, 650));
		Move (off, twice.RightAttachPoint.position);
		Assert.Same (off.Instruction, twice.Instruction.NextInstruction);
		var inner = CanvasTests.DragOut<InstructionBlockView> ("Light", new Vector2 (1500, 650));
		Move (inner, twice.InnerAttachPoint.position);
		var second = CanvasTests.DragOut<InstructionBlockView> ("MotorOnFor", new Vector2 (1500, 650));
		// The loop's right edge is recorded before the second inner block arrives, so the test can
		// check that the loop widens to hold it.
		float end = twice.RightAttachPoint.position.x;
		// Dropping on the inner block's right attach point chains the motor after the light inside
		// the loop, not after the loop itself.
		Move (second, inner.RightAttachPoint.position);
		Assert.Same (twice.Instruction, first.Instruction.NextInstruction);
		Assert.Same (inner.Instruction, ((LoopInstruction)twice.Instruction).LeftMostInstructionInsideLoop);
		Assert.Same (second.Instruction, inner.Instruction.NextInstruction);
		Assert.Same (off.Instruction, twice.Instruction.NextInstruction);
		Assert.True (twice.RightAttachPoint.position.x > end);
		// The second block's right end must lie at least 150 short of the loop's right end, so the
		// loop keeps that margin beyond its last inner block.
		Assert.InRange (second.RightAttachPoint.position.x, inner.RightAttachPoint.position.x, twice.RightAttachPoint.position.x - 150);
		// The loop's parameter sits between the last inner block and the loop's right end, and the
		// block after the loop stays at or past that end.
		Assert.InRange (rounds.transform.position.x, second.RightAttachPoint.position.x, twice.RightAttachPoint.position.x);
		Assert.True (off.Position ().x >= twice.RightAttachPoint.position.x);
	}
}

public class CanvasEditingTests
{
	static void Open ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		Harness.Frames (5);
	}

	/// <summary>
	/// The same pointer data carries both the down and the up event, with 70 frames between them;
	/// HubTests uses the same 70-frame hold for renaming.
	/// </summary>
	static void LongPress (GameObject target)
	{
		var data = new PointerEventData (EventSystem.current);
		ExecuteEvents.Execute (target, data, ExecuteEvents.pointerDownHandler);
		Harness.Frames (70);
		ExecuteEvents.Execute (target, data, ExecuteEvents.pointerUpHandler);
		Harness.Frames (1);
	}

	[Fact]
	public void ABlockDroppedOnThePaletteIsDeletedWithItsParameter ()
	{
		Open ();
		var motor = CanvasTests.DragOut<InstructionBlockView> ("MotorOnFor", new Vector2 (600, 600));
		ParameterBlockView parameter = motor.Instruction.Parameter.View;
		// A drop at y 100 lands on the palette, which deletes the block. Unity's truth test then
		// reads both the block and its parameter view as destroyed, and the view manager no longer
		// lists the block.
		CanvasSnapTests.Move (motor, new Vector2 (600, 100));
		Assert.False (motor);
		Assert.False (parameter);
		Assert.DoesNotContain (AppManager.Instance.ViewManager.ViewOnCanvas, v => v == motor);
	}

	[Fact]
	public void TappingAParameterOpensItsEditorOrTogglesItsMode ()
	{
		Open ();
		var motor = CanvasTests.DragOut<InstructionBlockView> ("MotorOnFor", new Vector2 (600, 600));
		Harness.Tap (motor.Instruction.Parameter.View.gameObject);
		var keyboard = Assert.IsType<NumericalKeyboardPanel> (AdornerManager.Instance.CurrentlyShownPanel);
		// Keys are clicked in order, so 3, dot and 5 give "3.5".
		foreach (string key in new[] { "Keyboard3", "KeyboardDot", "Keyboard5" }) Harness.Click (keyboard.Content.Find (key));
		Assert.Equal ("3.5", motor.Instruction.Parameter.Value);

		var add = CanvasTests.DragOut<InstructionBlockView> ("DisplayAdd", new Vector2 (900, 600));
		Harness.Tap (add.Instruction.Parameter.View.gameObject);
		keyboard = Assert.IsType<NumericalKeyboardPanel> (AdornerManager.Instance.CurrentlyShownPanel);
		// The sign key pressed after 2 negates the value, giving "-2".
		foreach (string key in new[] { "Keyboard2", "KeyboardAddSubtract" }) Harness.Click (keyboard.Content.Find (key));
		Assert.Equal ("-2", add.Instruction.Parameter.Value);

		var loose = CanvasTests.DragOut<ParameterBlockView> ("NumberInput", new Vector2 (1500, 400));
		Harness.Tap (loose.gameObject);
		keyboard = Assert.IsType<NumericalKeyboardPanel> (AdornerManager.Instance.CurrentlyShownPanel);
		// A loose parameter block, attached to no instruction, opens the same keyboard; pressing
		// the sign key last, after 4.5, gives "-4.5".
		foreach (string key in new[] { "Keyboard4", "KeyboardDot", "Keyboard5", "KeyboardAddSubtract" }) Harness.Click (keyboard.Content.Find (key));
		Assert.Equal ("-4.5", loose.Parameter.Value);

		var display = CanvasTests.DragOut<InstructionBlockView> ("Display", new Vector2 (300, 400));
		Harness.Tap (display.Instruction.Parameter.View.gameObject);
		// Return ends the edit: the value is stored and the input field is disabled again.
		Harness.Type (display.Instruction.Parameter.View.InputField, "Hi");
		Assert.Equal ("Hi", display.Instruction.Parameter.Value);
		Assert.False (display.Instruction.Parameter.View.InputField.enabled);

		var background = CanvasTests.DragOut<InstructionBlockView> ("DisplayBackground", new Vector2 (1200, 900));
		Harness.Tap (background.Instruction.Parameter.View.gameObject);
		var pictures = Assert.IsType<PictureAdornerPanel> (AdornerManager.Instance.CurrentlyShownPanel);
		// Three frames let the picture panel fill before picture "7" is picked by its child name.
		Harness.Frames (3);
		Harness.Click (pictures.Content.Find ("7").GetComponent<DisplayBackgroundPictureView> ().InteractionButton);
		Assert.Equal ("7", background.Instruction.Parameter.Value);
		Assert.False (Harness.Logged ("Exception"));

		var light = CanvasTests.DragOut<InstructionBlockView> ("Light", new Vector2 (600, 900));
		Harness.Tap (light.Instruction.Parameter.View.gameObject);
		// A light's parameter opens the colour keyboard instead of a numeric one.
		Assert.IsType<ColorKeyboardPanel> (AdornerManager.Instance.CurrentlyShownPanel);

		var tilt = CanvasTests.DragOut<ParameterBlockView> ("TiltSensorNeutral", new Vector2 (1200, 600));
		string mode = tilt.Parameter.Mode;
		Harness.Tap (tilt.gameObject);
		// A tap on a tilt parameter opens no editor; it switches the parameter's mode.
		Assert.NotEqual (mode, tilt.Parameter.Mode);
	}

	[Fact]
	public void ACommentKeepsItsTextAndGrowsWithIt ()
	{
		Open ();
		var comment = CanvasTests.DragOut<CommentBlockView> ("CommentBlock", new Vector2 (700, 700));
		Harness.Tap (comment.gameObject);
		// A tap turns the comment's input field on, and Return after typing turns it off again.
		Assert.True (comment.InputField.enabled);
		float height = comment.InputField.GetComponent<RectTransform> ().sizeDelta.y;
		Harness.Type (comment.InputField, "turn the motor on\nthen wait");
		Assert.Equal ("turn the motor on\nthen wait", comment.Text.text);
		Assert.False (comment.InputField.enabled);
		float twoLines = comment.InputField.GetComponent<RectTransform> ().sizeDelta.y;
		Assert.True (twoLines > height);
		// Words on one line take one line's height.
		Harness.Tap (comment.gameObject);
		Harness.Type (comment.InputField, "turn the motor on then wait");
		// The comparison is exact, so the one-line height must be precisely half of the two-line
		// height.
		Assert.Equal (twoLines / 2, comment.InputField.GetComponent<RectTransform> ().sizeDelta.y);
		Assert.Empty (ViewManager.CurrentlyDraggedViews);
	}

	[Fact]
	public void ALongPressShowsTheBlocksPortsAndATapMovesToTheNextPort ()
	{
		ProgramTests.StartWithHub ();
		var motor = CanvasTests.DragOut<InstructionBlockView> ("MotorOff", new Vector2 (600, 600));
		var other = CanvasTests.DragOut<InstructionBlockView> ("MotorOff", new Vector2 (1000, 600));
		// The other block is given port one, left side, so that a block with a port exists once
		// the hub's numbers are hidden.
		other.Instruction.Port = new Hardware.HardwarePort (Hardware.HardwarePort.HardwarePortHub.One, Hardware.HardwarePort.HardwarePortHubConnectorSide.Left);
		LongPress (motor.gameObject);
		// The long press opens the addressing view and leaves the motor on the left connector,
		// with hub one's index image highlighted.
		Assert.True (motor.HardwareAddressingView.gameObject.activeSelf);
		Assert.Equal (Hardware.HardwarePort.HardwarePortHubConnectorSide.Left, motor.Instruction.Port.ConnectorSide);
		var hub = Harness.Find<ConnectedHubPanel> ();
		Assert.Contains ("highlight", hub.PortOneHubIndexImage.sprite.name);

		Harness.Tap (motor.HardwareAddressingView.gameObject);
		// A tap moves on to the next port, from the left side to the right side of the same hub,
		// and swaps the index sprite.
		Assert.Equal (Hardware.HardwarePort.HardwarePortHubConnectorSide.Right, motor.Instruction.Port.ConnectorSide);
		Assert.Equal ("hw_adr_12@2x", motor.HardwareAddressingView.IndexImage.sprite.name);

		// Past the last port the view closes and the hub hides its port numbers; a block that has a port shows them again.
		for (int i = 0; i < 10 && motor.HardwareAddressingView.gameObject.activeSelf; i++) Harness.Tap (motor.HardwareAddressingView.gameObject);
		// The loop is capped at ten taps, so it stops even if the view never closes.
		Assert.Null (hub.PortTwoHubIndexImage.sprite);
		LongPress (other.gameObject);
		Assert.NotNull (hub.PortTwoHubIndexImage.sprite);
	}

	[Fact]
	public void TheCanvasPansWithTwoFingersAndTheEdgeButtonsBringFarBlocksIn ()
	{
		Open ();
		var comment = CanvasTests.DragOut<CommentBlockView> ("CommentBlock", new Vector2 (700, 700));
		var far = CanvasTests.DragOut<InstructionBlockView> ("Start", new Vector2 (1900, 700));
		var size = Harness.Find<UI.CanvasInput.CanvasContentSizeManager> ();
		Harness.Frames (10);
		// With a block at x 1900, the right edge button is showing after ten frames. Clicking it
		// and waiting 120 frames scrolls the content, so the far block moves left.
		Assert.True (size.RightScrollButton.gameObject.activeSelf);
		Harness.Click (size.RightScrollButton);
		Harness.Frames (120);
		Assert.True (far.Position ().x < 1900);

		// Two entries in Input.touches make the drag count as a two-finger pan. The finally block
		// puts back an empty array, because Input is static and later tests would otherwise start
		// with touches.
		Input.touches = new Touch[2];
		try {
			float before = far.Position ().x;
			// The drag moves 200 to the left in two steps on the canvas scroll rect, and the far
			// block must move left with the content.
			Harness.Drag (Harness.Find<CanvasScrollRect> ().gameObject, new Vector2 (900, 500), new Vector2 (800, 500), new Vector2 (700, 500));
			Assert.True (far.Position ().x < before);
		} finally {
			Input.touches = new Touch[0];
		}
	}
}
