using System;
using Model;
using Utils;
using Messaging;
using Managers;
using UnityEngine;

namespace Execution
{
	public class Execution
	{
		private IInstruction Instruction { get; set; }
		private Action<string> ExecutionAction { get; set; }

		public int Iterations { get; set; }
		public bool IsStopped { get; set; }

		public float SensorValueOnInstructionEntry = float.NaN;

		public Execution (Action nextAction, IInstruction instruction, IDispatcher dispatcher)
		{
			Iterations = 0;
			IsStopped = false;

			Instruction = instruction;

			// this is to prevent endless loops :(
			DateTime instructionCreationTime = DateTime.Now;

			ExecutionAction = InstructionInterpreter.Instance.InterpretInstruction (instruction, this,  () => {
				dispatcher.DispatchAction(() => {
					if(!IsStopped){
						Instruction.RemoveExecutor (this);
						RemoveListeners ();
						nextAction();
					}
				}, instructionCreationTime);
			});

			AddListeners ();
		}

		public static Execution ExecutionWithNextAction(Action nextAction, IInstruction instruction, IDispatcher dispatcher)
		{
			return new Execution (nextAction, instruction, dispatcher);
		}

		public void Execute()
		{
			if (IsStopped) {
				return;
			}

			string executionParameter = InstructionInterpreter.Instance.InterpretParameter (Instruction.Parameter);
			Instruction.AddExecutor (this);
			ExecutionAction (executionParameter);
		}

		private void ExecutionWasStopped()
		{
			IsStopped = true;
			Instruction.RemoveExecutor(this);
			RemoveListeners ();
		}

		private void ExecutionWasStopped(object sender, EventArgs args)
		{
			ExecutionWasStopped ();
		}

		private void ExecutionWasStoppedForStrip(object sender, NotificationCenter.ExecutionStoppedForStripEventArgs args)
		{
			IInstruction rootInstructionOfStoppedStrip = args.InstructionForStoppedStrip;
			// Since InstructionModels can represent many different instructions it is not sufficent to simply check for a pointer 
			// comparison here. Until there is no better solution we are doing a value comparison of the objects.
			if (Instruction.Equals(rootInstructionOfStoppedStrip)) {
				ExecutionWasStopped ();
			}
		}

		private void AddListeners()
		{
			NotificationCenter.Instance.ExecutionWasStopped += ExecutionWasStopped;
			NotificationCenter.Instance.ExecutionWasStoppedForStrip += ExecutionWasStoppedForStrip;
		}

		private void RemoveListeners()
		{
			NotificationCenter.Instance.ExecutionWasStopped -= ExecutionWasStopped;
			NotificationCenter.Instance.ExecutionWasStoppedForStrip -= ExecutionWasStoppedForStrip;
		}

		/// <summary>
		/// Determines whether the specified instruction is contained in loop.
		/// </summary>
		/// <returns></returns>
		/// <param name="instruction">Instruction.</param>
		public bool ContainedInLoop(Instruction instruction)
		{
			if (Instruction.InstructionTypeDefinition.InstructionType != InstructionType.Repeat) {
				return false;
			}

			if (instruction == null) {
				return false;
			}

			if (instruction == Instruction) {
				return true;
			}

			if ((Instruction as Instruction).IsLoop ()) {
				LoopInstruction executionLoop = Instruction as LoopInstruction;
				Instruction currentInstruction = executionLoop.LeftMostInstructionInsideLoop;
				while (currentInstruction != null) {
					// Here too we need to use ReferenceEquals for pointer comparison or else it will get messed up if an equal instruction appears multiple times
					// in a program strip.
					if (object.ReferenceEquals(currentInstruction, instruction)) {
						return true;
					}

					currentInstruction = currentInstruction.NextInstruction as Instruction;
				}
			}

			return false;
		}
	}
}
