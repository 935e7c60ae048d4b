/*
 * Runs a program strip one instruction at a time: each instruction gets an Execution whose
 * completion callback starts the next instruction, re-runs the enclosing repeat loop, or jumps
 * back to a containing loop found by walking backwards. Separately, it counts instruction start
 * and stop notifications. When that count reaches zero, it arms a one-shot timer whose action runs
 * on the main thread and raises program-stopped, unless another instruction has started since.
 */
using System;
using System.Timers;
using Hardware;
using Model;
using ZenvaRio;
using Managers;
using Messaging;
using Utils;
using static DoOnMainThread;
using UnityEngine;

namespace Execution
{
	public class ExecutionEngine
	{
		public const int TimeIntervalToWaitBeforeSignallingExecutionStopped = 1; // in ms
		readonly IDispatcher Dispatcher;

		/// <summary>
		/// Only counts up and down through the notification handlers. The decrement is guarded, so
		/// an unmatched stop notification cannot drive it below zero.
		/// </summary>
		public int numberOfCurrentlyExecutingInstructions;
		private ITimer waitForAllExecutionsToEnd;
		private bool executionInProgress;

		public ExecutionEngine (IDispatcher dispatcher, ITimer timer)
		{
			Dispatcher = dispatcher;
			NotificationCenter.Instance.InstructionExecutionWasStarted += OnDidStartExecutingInstruction;
			NotificationCenter.Instance.InstructionExecutionWasStopped += OnDidStopExecutingInstruction;

			waitForAllExecutionsToEnd = timer;
			waitForAllExecutionsToEnd.RegisterElapsedAction (() =>
				{
					ExecuteOnMainThread.Enqueue (() => {
						// Checked again on the main thread because an instruction may start after
						// the timer fired but before this queued action runs.
						if(executionInProgress){
							return;
						}
						NotificationCenter.Instance.OnProgramDidStopRunning(EventArgs.Empty);
					});
				});
		}

		private void OnDidStartExecutingInstruction(object sender, EventArgs e)
		{
			executionInProgress = true;
			// Disabling here cancels a program-stopped signal that an earlier idle moment had
			// armed.
			waitForAllExecutionsToEnd.Enable(false);
			numberOfCurrentlyExecutingInstructions += 1;
		}

		private void OnDidStopExecutingInstruction(object sender, EventArgs e)
		{
			if (numberOfCurrentlyExecutingInstructions > 0)
			{
				numberOfCurrentlyExecutingInstructions -= 1;
			}

			if (numberOfCurrentlyExecutingInstructions == 0) {
				executionInProgress = false;
				// One-shot, so each idle period raises program-stopped at most once.
				waitForAllExecutionsToEnd.AutoReset (false);
				waitForAllExecutionsToEnd.Enable (true);
			}
		}

		public void StartStripExecution(IInstruction instruction)
		{
			ExecInstruction(instruction);
		}

		public void ExecInstruction(IInstruction instruction, Execution containingLoopExecution = null)
		{
			Execution execution = null;
			if (containingLoopExecution != null)
			{
				// Once the loop is stopped, nothing more of its body is started.
				if (containingLoopExecution.IsStopped)
				{
					return;
				}

				execution = Execution.ExecutionWithNextAction (() => {
					if(instruction.NextInstruction != null)
					{	
						ExecInstruction(instruction.NextInstruction, containingLoopExecution);
					} else if(containingLoopExecution.ContainedInLoop(instruction as Instruction)) {
						// The last body instruction has finished, so Execute runs the loop's
						// action again, which counts the pass and decides whether to continue.
						containingLoopExecution.Execute();
					}
					else if((instruction as Instruction).IsInsideLoop()){
						// if we are in an loopless parameter we want to cath this here. Since it has no containing loop, we
						// want to jump back into the strip from which we came.
						Instruction containingLoopStrip = FindContainingLoopFromInstruction(instruction as Instruction);
						if(containingLoopStrip != null)
						{
							ExecInstruction(containingLoopStrip);
						}
					}
				}, instruction, Dispatcher);
			} else {
				execution = Execution.ExecutionWithNextAction (() => {
					if(instruction.NextInstruction != null)
					{	
						ExecInstruction(instruction.NextInstruction);
					}
				}, instruction, Dispatcher);
			}

			execution.Execute ();
		}
		/// <summary>
		/// Walks PreviousInstruction links until an instruction reports a containing loop. Returns
		/// null when the start of the strip is reached without finding one.
		/// </summary>
		private Instruction FindContainingLoopFromInstruction(Instruction instruction) {
			if (instruction == null)
			{
				return null;
			}
			if (instruction.ContainingLoopInstruction != null)
			{
				return instruction.ContainingLoopInstruction;
			}
			return FindContainingLoopFromInstruction(instruction.PreviousInstruction as Instruction);
		}
	}
}
