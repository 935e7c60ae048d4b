/*
 * Checks the block-snapping rules that CanInstructionSnapTo enforces on instructions built by the
 * shared InstructionFactory. One test covers which side a start block may take a neighbour on; the
 * other shows that a Repeat block takes no neighbour until it has a parameter.
 */
using Model;
using Xunit;

/// <summary>The snap rules of the block model that dragging and dropping rest on.</summary>
public class SnapRuleTests
{
	static Instruction Make (InstructionType type, bool parameter = true)
	{
		// The parameter flag defaults to true; the loop test passes false to get a Repeat block
		// with no parameter.
		return InstructionFactory.Instance.CreateInstruction (type, parameter);
	}

	[Fact]
	public void StartBlocksOnlyLeadAStrip ()
	{
		Instruction start = Make (InstructionType.Start), motor = Make (InstructionType.MotorOnFor);
		Assert.True (start.CanInstructionSnapTo (motor, InstructionSide.RightSide));
		Assert.False (start.CanInstructionSnapTo (motor, InstructionSide.LeftSide));
		Assert.False (motor.CanInstructionSnapTo (Make (InstructionType.StartOnMessage), InstructionSide.RightSide));
		// A block cannot snap to itself.
		Assert.False (motor.CanInstructionSnapTo (motor, InstructionSide.RightSide));
	}

	[Fact]
	public void ALoopWithoutItsParameterTakesNoNeighbour ()
	{
		Instruction loop = Make (InstructionType.Repeat, false), motor = Make (InstructionType.MotorOnFor);
		Assert.False (loop.CanInstructionSnapTo (motor, InstructionSide.RightSide));
		Assert.False (motor.CanInstructionSnapTo (loop, InstructionSide.LeftSide));
		// A number-input parameter is enough to let the motor block snap to the loop's left side.
		loop.Parameter = ParameterFactory.Instance.CreateParameter (ParameterType.NumberInput);
		Assert.True (motor.CanInstructionSnapTo (loop, InstructionSide.LeftSide));
	}
}
