/*
 * Holds pending waits for waiting, timed motor and sound instructions, and calls each wait's
 * completion once its condition holds. Timed, display and sound waits sit in TimedWaitActions and
 * are checked by Tick. Tilt and distance waits register as sensor observers and are checked as
 * readings arrive. Each WaitAction also listens to its instruction and parameter, so edits made
 * while waiting rebuild or re-check the condition. FinalizeWaiter is the single exit: it runs the
 * completion once, then drops the wait from the list and from the instruction's listeners.
 */
using System;
using System.Collections.Generic;
using Hardware.Sensors;
using Hardware;
using ZenvaRio;
using Managers;
using UnityEngine;
using UI;

namespace Model
{
	public class WaitForController
	{
		private static WaitForController instance;

		public List<WaitAction> TimedWaitActions = new List<WaitAction>();
		/// <summary>
		/// Scales every numeric and display wait; at 1.0, a parameter value counts as seconds.
		/// </summary>
		private float waitForSecondModifier = 1.0f;

		private WaitForController() {
		}

		public static WaitForController Instance
		{
			get {
				if (instance == null)
				{
					instance = new WaitForController();
				}
				return instance;
			}
		}

		#region Wait Updating

		/// <summary>
		/// Gets called in an update cycle. Gets current system time and evaluates wait date
		/// </summary>
		public void Tick()
		{
			// Runs backwards because FinalizeWaiter removes the current entry from this list
			// during the loop.
			for (int i = TimedWaitActions.Count-1; i > -1; i --) {
				if(TimedWaitActions[i].Condition != null){
					if(TimedWaitActions [i].Condition (TimedWaitActions [i].Value)) {
						TimedWaitActions [i].FinalizeWaiter ();
					}
				}else{
					// A wait without a condition ends on the first tick.
					TimedWaitActions [i].FinalizeWaiter ();
				}
			}
		}
		#endregion

		/// <summary>
		/// Example: closer with a current reading of 20 against an old reading of 30 is true. An
		/// unrecognised mode matches none of the rules and returns false.
		/// </summary>
		public static bool ValidateDistanceSensorMode(string Mode, int currentParameterValue, int oldValue){
			bool result = ((Mode == "DistanceSensorCloser") && currentParameterValue < oldValue); 
			result |= (Mode == "DistanceSensorFurther") && currentParameterValue > oldValue;
			result |= (Mode == "DistanceSensorChange") && currentParameterValue != oldValue;

			return result;
		}

		public void InitWithInstruction(IInstruction instruction, string parameterValue, Action completionBlock)
		{
			WaitAction waiter = new WaitAction (this);
			waiter.Completion = completionBlock;
			waiter.StartTime = DateTime.Now;
			waiter.Instruction = instruction;

			// Registered first, so losing the parameter while waiting ends the wait through
			// InstructionDidLooseParameter.
			instruction.RegisterInstructionStateListener (waiter);

			if (instruction.Parameter != null) {
				waiter.Port = instruction.Parameter.Port;
				waiter.Mode = instruction.Parameter.Mode;
				waiter.Value = parameterValue;
				waiter.Type = instruction.Parameter.Type;

				// register with parameter to keep track of changes it may have propagated while we are waiting
				if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.WaitFor
					|| instruction.InstructionTypeDefinition.InstructionType == InstructionType.MotorOnFor) {
					switch (instruction.Parameter.Type) {
					case ParameterType.NumberInput:
					case ParameterType.TextInput:
					case ParameterType.RandomInput: {
							waiter.Condition = (string updatedParameterValue) => {
								float value = 0;
								Single.TryParse (updatedParameterValue, out value);
								TimeSpan difference = DateTime.Now.Subtract (waiter.StartTime);
								double inSeconds = difference.TotalSeconds;
								// Example: param "2" finishes on the first tick after more than
								// two seconds have passed. An unparsable value becomes 0 and
								// finishes on the next tick.
								bool shouldFinish = inSeconds > (value * waitForSecondModifier);
								return shouldFinish;
							};
							TimedWaitActions.Add (waiter);
						}
						break;
					case ParameterType.DisplayInput:
						{
							waiter.Condition = (string updatedParameterValue) => {
								float value = 0;
								// Reads the display label on every tick rather than the value
								// passed in, so label changes during the wait move the deadline.
								Single.TryParse (DisplayPaneModel.Instance.Label, out value);
								TimeSpan difference = DateTime.Now.Subtract (waiter.StartTime);
								double inSeconds = difference.TotalSeconds;
								bool shouldFinish = inSeconds > (value * waitForSecondModifier);
								return shouldFinish;
							};
							TimedWaitActions.Add (waiter);
						}
						break;
					case ParameterType.SoundSensorInput:
						{
							waiter.Condition = (string updatedParameterValue) => {
								bool shouldFinish = MicrophoneController.Instance.MicrophoneModel.Volume >= Consts.VolumeTriggerThreshold;
								return shouldFinish;
							};							
							TimedWaitActions.Add (waiter);
						}
						break;
					case ParameterType.MotionSensor: {
							// Not added to the timed list; only sensor updates and parameter
							// changes evaluate this condition.
							waiter.Condition = waiter.ConditionBlockFromDistanceSensorMode ();
							SensorController.Instance.AddObserver (waiter);
						}
						break;
					case ParameterType.TiltSensorNeutral: {
							waiter.Condition = waiter.ConditionBlockFromTiltSensorMode ();
							SensorController.Instance.AddObserver (waiter);

							// initial check required for "Neutral"
							if (waiter.Mode != "TiltSensorChange" && waiter.EvaluateCondition ()) {
								waiter.FinalizeWaiter ();
							}
						}
						break;
					default:
						waiter.FinalizeWaiter ();
						break;
					}

					// sleeping before a tone can be played
				} else if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.PlaySound) {
					// evaluate parameter
					switch (instruction.Parameter.Type) {
					case ParameterType.TiltSensorNeutral:
					case ParameterType.MotionSensor:
					case ParameterType.NumberInput:
					case ParameterType.TextInput:
					case ParameterType.RandomInput:
					case ParameterType.SoundSensorInput:
					case ParameterType.DisplayInput:
					{
							float delay = 0.0f;
							if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.PlaySound) {
								// The wait lasts as long as the sound being played, so the next
								// instruction starts after the sound ends.
								delay += AppManager.Instance.AudioManager.GetSoundLength (parameterValue);
							}

							waiter.Condition = (string updatedParameterValue) => {
								TimeSpan difference = DateTime.Now.Subtract (waiter.StartTime);
								double inSeconds = difference.TotalSeconds;
								bool shouldFinish = inSeconds > delay;
								return shouldFinish;
							};
							TimedWaitActions.Add (waiter);
						}
						break;

					// parameters which cannot be related to a time :(
					default:
						waiter.FinalizeWaiter ();
						break;
					}
				}

				// Set even when the wait has already finished above. Later callbacks find
				// Completion null and do not continue the strip a second time.
				instruction.Parameter.ParameterStateListener = waiter;
			} else {
				// Without a parameter there is nothing to wait on, so the strip continues
				// immediately.
				waiter.FinalizeWaiter ();
			}
		}

		public class WaitAction : ISensorControllerObserver, IInstructionStateListener, IParameterStateListener
		{
			private readonly WaitForController waitforController;
			public Func<string, bool> Condition;
			public Action Completion;
			public string Value;
			public HardwarePort Port;
			public string Mode;
			public ParameterType Type;
			public DateTime StartTime;
			public IInstruction Instruction;

			public WaitAction(WaitForController controller)
			{
				waitforController = controller;
			}

			public void FinalizeWaiter()
			{
				// Clearing Completion makes repeated finalizing harmless: ticks, sensor updates
				// and parameter changes can all reach here, but the strip continues only once.
				if (Completion != null) {
					Completion ();
					Completion = null;
				}

				if (waitforController.TimedWaitActions.Contains (this)) {
					waitforController.TimedWaitActions.Remove (this);
				}

				// if the waiteraction is still listening, unregister it. Has no effect if it is not registered.
				Instruction.UnregisterInstructionStateListener(this);
			}

			public bool EvaluateCondition()
			{
				if (Condition != null) {
					bool shouldFinish = Condition (Value);
					return shouldFinish;
				}
				// With no condition, the wait never ends through evaluation.
				return false;
			}

			#region ConditionBlocks

			public Func<string, bool> ConditionBlockFromTiltSensorMode ()
			{
				// The change mode captures the current Value as its baseline when built, so
				// rebuilding the condition resets the baseline.
				if (Mode == "TiltSensorChange") {
					int oldValue = 0;
					Int32.TryParse (Value, out oldValue);

					return (string updatedParameterValue) => {
						int value = 0;
						Int32.TryParse(updatedParameterValue, out value);
						bool shouldFinish = value != oldValue;
						return shouldFinish;
					};
				}

				int targetValue = SensorController.Instance.ValueFromTiltSensorMode (Mode);
				return (string updatedParameterValue) => {
					int value = 0;
					Int32.TryParse (updatedParameterValue, out value);
					bool shouldFinish = value == targetValue;
					return shouldFinish;
				};
			}

			public Func<string, bool> ConditionBlockFromDistanceSensorMode()
			{
				if (Mode == "DistanceSensorDefault") {
					return (string updatedParameterValue) => {
						int value = 0;
						Int32.TryParse(updatedParameterValue, out value);
						// The default mode finishes once a reading falls below the trigger
						// threshold.
						bool shouldFinish = Consts.DistanceSensorTriggerThreshold > value;
						return shouldFinish;
					};
				}

				int oldValue = 0;
				Int32.TryParse (Value, out oldValue);

				return (string updatedParameterValue) => {
					int value = 0;
					Int32.TryParse(updatedParameterValue, out value);
					bool shouldFinish = WaitForController.ValidateDistanceSensorMode(Mode, value, oldValue);
					return shouldFinish;
				};
			}

			#endregion

			#region SensorObserver
			public bool DidUpdateValueData (SensorController controller, int newValue, HardwarePort port, IOType type)
			{
				// used for block ports (which when unplugged don't have a port) to listen to all sensor events occurring only
				// if the observer was not specified for a specific port
				if (Port != null && Port != port) {
					return false;
				}

				// Only readings of the sensor kind this wait is for update Value. The method
				// returns true only when that reading ended the wait.
				if ( (Type == ParameterType.TiltSensorNeutral && type == IOType.LEIOTypeTiltSensor)
					|| (Type == ParameterType.MotionSensor && type == IOType.LEIOTypeMotionSensor) ) {
					Value = newValue.ToString("0");

					if (EvaluateCondition ()) {
						FinalizeWaiter ();
						return true;
					}

					return false;
				}

				return false;
			}


			#endregion

			#region IInstructionStateListener
			public void InstructionDidLooseContainingLoopInstruction()
			{
				
			}

			public void InstructionDidGainContainingLoopInstruction()
			{

			}

			public void InstructionDidLoosePreviousInstruction()
			{

			}

			public void InstructionDidGainPreviousInstruction()
			{

			}

			public void InstructionDidLooseParameter(Instruction instruction)
			{
				// updating value of input parameter -> listener will be unregistered in finalize update
				FinalizeWaiter ();
			}

			public void InstructionDidGainParameter(Instruction instruction)
			{

			}

			#endregion

			#region IParameterStateListener

			public void DidChangeMode(string mode)
			{
				Mode = mode;
				if (Type == ParameterType.TiltSensorNeutral) {
					// Rebuilding takes the new mode into account and, for change modes, uses the
					// current Value as the new baseline.
					Condition = ConditionBlockFromTiltSensorMode ();
				}
				if (Type == ParameterType.MotionSensor) {
					Condition = ConditionBlockFromDistanceSensorMode ();
				}

				if (EvaluateCondition ()) {
					FinalizeWaiter ();
				}
			}

			public void DidChangePort(HardwarePort port)
			{
				Port = port;
				if (Type == ParameterType.MotionSensor) {
					// Reads the current value of the newly chosen port so the condition is checked
					// against that sensor right away.
					Value = SensorController.Instance.CurrentDistanceSensorValue(Port).ToString("0");
				}
				if (Type == ParameterType.TiltSensorNeutral) {
					Value = SensorController.Instance.CurrentTiltSensorValue(Port).ToString("0");
				}

				if (EvaluateCondition ()) {
					FinalizeWaiter ();
				}
			}

			public void DidChangeValue(string value)
			{
				// Timed conditions parse the value each time they run, so a new number changes the
				// deadline measured from StartTime.
				Value = value;
				if (EvaluateCondition ()) {
					FinalizeWaiter ();
				}
			}

			#endregion
		}
	}
}
