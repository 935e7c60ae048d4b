/*
 * Turns instructions into executable actions and parameters into strings. InterpretInstruction is
 * called once per Execution and returns a closure. Execute later calls it with the string from
 * InterpretParameter. Every closure has to end by calling completionAction, either directly or
 * through a motor or wait controller, because that callback moves the strip to its next
 * instruction. Repeat closures re-enter ExecutionEngine to run the loop body, and the body's end
 * calls the same closure again through the owning Execution.
 */
using UnityEngine;
using System;
using Model;
using Hardware.Sensors;
using Hardware.Motors;
using Hardware;
using Managers;
using Messaging;

namespace Execution
{
	public class InstructionInterpreter
	{
		private static InstructionInterpreter instance;
		/// <summary>
		/// One shared generator, so repeated random parameters do not come from freshly seeded
		/// instances.
		/// </summary>
		private static readonly System.Random rand = new System.Random();
		public InstructionInterpreter() {
		}

		/// <summary>
		/// Created lazily on first access with no locking, so it is meant for a single thread.
		/// </summary>
		public static InstructionInterpreter Instance
		{
			get {
				if (instance == null)
				{
					instance = new InstructionInterpreter();
				}
				return instance;
			}
		}

		public string InterpretParameter(IParameter parameter)
		{
			// A missing parameter yields null, and the instruction closures treat that as "no
			// value" (for example, a failed parse).
			if (parameter == null)
			{
				return null;
			}

			switch (parameter.Type)
			{
			case ParameterType.RandomInput:
				{
					// The upper bound is exclusive, so this yields 1 to 9.
					return rand.Next(1, 10).ToString();
				}
			case ParameterType.TiltSensorNeutral:
				{
					// Parameters get value updates through sensor observer interface -> still grabbing 
					int value = SensorController.Instance.CurrentTiltSensorValue(parameter.Port);
					return value.ToString();
				}
			case ParameterType.MotionSensor:
				{
					int value = SensorController.Instance.CurrentDistanceSensorValue(parameter.Port);
					return value.ToString();
				}
			case ParameterType.NumberInput:
				{
					// Returns null if the stored value is not a string.
					return (parameter.Value as string);
				}
			case ParameterType.TextInput:
				{
					return parameter.Value as string;
				}
			case ParameterType.DisplayInput:
				{
					return DisplayPaneModel.Instance.Label;
				}
			case ParameterType.SoundSensorInput:
				{
					UI.MicrophoneController microphoneController = UI.MicrophoneController.Instance;

					return microphoneController.MicrophoneModel.Volume.ToString();
				}
			case ParameterType.Unknown:
			default:
				UnityEngine.Debug.LogWarning(String.Format("Unknown parameter instruction block type {0}", parameter.Type));
				break;
			}

			// Reached only for unknown types, after logging.
			return null;
		}

		/// <summary>
		/// Parses the reading, with 0 if unparsable, and compares it with the fixed value tied to
		/// each named mode. An unparsable reading can therefore match only the neutral mode, and an
		/// unrecognised mode never matches.
		/// </summary>
		private bool CurrentModeOfTiltParameterMatchesCurrenParamValue(IParameter parameter, string paramValue)
		{
			int value = 0;
			Int32.TryParse (paramValue, out value);

			if (parameter.Mode == "TiltSensorNeutral" && value == 0 || 
				parameter.Mode == "TiltSensorLeft" && value == 7 ||
				parameter.Mode == "TiltSensorRight" && value == 5 ||
				parameter.Mode == "TiltSensorBackward" && value == 3 ||
				parameter.Mode == "TiltSensorForward" && value == 9)
			{
				return true;
			}

			return false;
		}

		public Action<string> InterpretInstruction(IInstruction instruction, Execution execution, Action completionAction)
		{
			// Only logged. The returned closures still call completionAction, so a null here fails
			// when the instruction runs.
			if (completionAction == null)
			{
				UnityEngine.Debug.LogWarning("DispatchInstruction called without completionBlock");
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.Display)
			{
				return (param) => {
					DisplayPaneModel.Instance.SetLabel(param);
					completionAction();
				};
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.DisplayBackground)
			{
				return (param) => {
					DisplayPaneModel.Instance.SetBackground(param);
					completionAction();
				};
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.DisplayAdd)
			{
				return (param) => {
					DisplayPaneModel displayPaneModel = DisplayPaneModel.Instance;

					// With no parameter or no mode, the label is left alone, but the whole-number
					// cleanup below still runs.
					if(instruction.Parameter == null){
						// no parameter
					} else if(instruction.Mode == null){
						// no mode
					}else if(instruction.Mode == "DisplayAdd"){
						float currentLabelValue, parameterValue;
						// Example: label "4" and param "2.5" give "6.50". A non-numeric label
						// counts as 0 here, so the label becomes the parameter itself.
						if (displayPaneModel.IsNumeric(displayPaneModel.Label, out currentLabelValue) && displayPaneModel.IsNumeric(param, out parameterValue)) 
						{
							displayPaneModel.SetLabel ((currentLabelValue + parameterValue).ToString ("0.00"));
						} else if (displayPaneModel.IsNumeric(param, out parameterValue)) {
							displayPaneModel.SetLabel ((0 + parameterValue).ToString ("0.00"));
						}
					}else if(instruction.Mode == "DisplaySubtract"){
						float currentLabelValue, parameterValue;
						if (displayPaneModel.IsNumeric(displayPaneModel.Label, out currentLabelValue) && displayPaneModel.IsNumeric(param, out parameterValue)) 
						{
							displayPaneModel.SetLabel ((currentLabelValue - parameterValue).ToString ("0.00"));
						} else if (displayPaneModel.IsNumeric(param, out parameterValue)) {
							displayPaneModel.SetLabel ((0 - parameterValue).ToString ("0.00"));
						}
					}else if(instruction.Mode == "DisplayMultiplication"){
						float currentLabelValue, parameterValue;
						if (displayPaneModel.IsNumeric(displayPaneModel.Label, out currentLabelValue) && displayPaneModel.IsNumeric(param, out parameterValue)) 
						{
							displayPaneModel.SetLabel ((currentLabelValue * parameterValue).ToString ("0.00"));
						} else if (displayPaneModel.IsNumeric(param, out parameterValue)) {
							// A non-numeric label counts as 1 for multiplication and division, so
							// multiply shows the parameter and divide shows its reciprocal.
							displayPaneModel.SetLabel ((1 * parameterValue).ToString ("0.00"));
						}
					}else if(instruction.Mode == "DisplayDivide"){
						float currentLabelValue, parameterValue;
						if (displayPaneModel.IsNumeric(displayPaneModel.Label, out currentLabelValue) && displayPaneModel.IsNumeric(param, out parameterValue)) 
						{
							displayPaneModel.SetLabel ((currentLabelValue / parameterValue).ToString ("0.00"));
						} else if (displayPaneModel.IsNumeric(param, out parameterValue)) {
							displayPaneModel.SetLabel ((1 / parameterValue).ToString ("0.00"));
						}
					}

					// Removes trailing zeros from whole results: "6.00" becomes "6", while "6.50"
					// keeps its decimals because 6.5 % 1 is 0.5.
					float currentValue;
					if (displayPaneModel.IsNumeric (displayPaneModel.Label, out currentValue)
						&& Math.Abs(currentValue % 1) < (Mathf.Epsilon)) {
						displayPaneModel.SetLabel (currentValue.ToString ("0"));
					}

					completionAction();
				};
			}


			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.DisplayResize)
			{
				return (param) => {
					if(instruction.Mode != null){
						DisplayPaneModel.Instance.SetMode(instruction.Mode);
					}
					completionAction();
				};
			}		

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.MotorOnFor)
			{
				return (param) => {
					float seconds = 0;
					// If the duration does not parse, the motor is not run and the strip continues
					// at once. Otherwise MotorController is handed completionAction and calls it
					// when it finishes.
					if(float.TryParse(param, out seconds))
					{
						MotorOptions options = new MotorOptions();
						options.Port = instruction.Port;
						options.Time = seconds;
						MotorController.Instance.RunMotorWithOptions (options, instruction, completionAction);
					} else {
						completionAction();
					}
				};
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.MotorPower)
			{
				return (param) => {
					int speed = 0;
					if(int.TryParse(param, out speed))
					{
						MotorOptions options = new MotorOptions();
						options.Port = instruction.Port;
						options.Speed = speed;
						MotorController.Instance.RunMotorWithOptions (options, instruction, completionAction);
					}
					else {
						completionAction();
					}
				};
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.MotorThisWay
			    || instruction.InstructionTypeDefinition.InstructionType == InstructionType.MotorThatWay)
			{
				return (param) => {
					MotorOptions options = new MotorOptions();
					options.Port = instruction.Port;
					// Only the counter-clockwise mode selects left; any other mode selects right.
					if(instruction.Mode.Equals("MotorCounterClockwise"))
					{
						options.Direction = MotorOptions.MotorOptionsDirection.MotorOptionsDirectionLeft;
					} else{
						options.Direction = MotorOptions.MotorOptionsDirection.MotorOptionsDirectionRight;
					}
					MotorController.Instance.RunMotorWithOptions (options, instruction, completionAction);
				};
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.MotorOff)
			{
				return (param) => {
					MotorController.Instance.StopMotorOnPort(instruction.Port);
					completionAction();
				};
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.Light)
			{
				return (param) => {
					int color = 0;
					// If the colour number does not parse, the light is left unchanged, but the
					// strip still continues.
					if(int.TryParse(param, out color))
					{
						RGBLightController.Instance.SetColorNumber(color, instruction.Port);
					}

					completionAction();
				};
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.SendMessage)
			{
				return (param) => {
					// A null or empty message is not sent.
					if(!String.IsNullOrEmpty(param))
					{
						LANController.Instance.SendBroadcastMessage(param);
					}

					// no waiting required
					completionAction();
				};
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
			{
				return (param) => {
					completionAction();
				};
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.PlaySound)
			{
				return (param) => {
					// Completion is deferred to WaitForController, which waits out the sound's
					// length before continuing the strip.
					if(!String.IsNullOrEmpty(param))
					{
						AppManager.Instance.AudioManager.PlaySound(param);
						WaitForController.Instance.InitWithInstruction (instruction, param, completionAction);
					}
					else{
						completionAction(); 
					}
				};
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.WaitFor)
			{
				return (param) => {
					WaitForController.Instance.InitWithInstruction (instruction, param, completionAction);
				};
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.Repeat)
			{
				// Captured once, so every pass of the loop uses the same loop instruction and the
				// same Execution, including its Iterations counter.
				LoopInstruction loopInstruction = (instruction as LoopInstruction);

				return (param) => {

					// remove potential old listeners from children as quick fix
					loopInstruction.RemoveExecutor(execution);

					// endless loop
					if(loopInstruction.Parameter == null)
					{
						if(!loopInstruction.IsEmpty ()){
							ExecutionEngine engine = AppManager.Instance.ExecutionEngine;
							engine.ExecInstruction(loopInstruction.LeftMostInstructionInsideLoop, execution);
						}
						else{
							completionAction ();
						}
					}else{
						// Counted before the check. With param "3" the passes see 1, 2 and 3 and
						// run the body; the fourth pass sees 4 > 3 and stops, so the body runs
						// three times.
						execution.Iterations++;
						bool didStopLooping = false;
						if(instruction.Parameter.Type == ParameterType.SoundSensorInput)
						{
							int soundLevel = 0;
							Int32.TryParse (param, out soundLevel);
							// Stops as soon as the sampled volume reaches the trigger threshold.
							didStopLooping = soundLevel >= UI.Consts.VolumeTriggerThreshold;
						}else if(instruction.Parameter.Type == ParameterType.TiltSensorNeutral){
							
							if(instruction.Parameter.Mode == "TiltSensorChange")
							{
								int value = 0;
								Int32.TryParse (param, out value);
								// The stop test runs before the entry value is recorded below. So
								// on the first pass the entry value is still NaN, and the change
								// test cannot stop the loop.
								didStopLooping = !Single.IsNaN(execution.SensorValueOnInstructionEntry) && (int)execution.SensorValueOnInstructionEntry != value;
							}
							else{
								// For modes other than change, the loop stops once the reading
								// equals that mode's fixed value.
								didStopLooping = CurrentModeOfTiltParameterMatchesCurrenParamValue (instruction.Parameter, param);
							}

							// the repeat loop could be stopped before we have a chance to gather data from an observer
							if(Single.IsNaN(execution.SensorValueOnInstructionEntry))
							{
								float value = 0;
								Single.TryParse(param, out value);
								execution.SensorValueOnInstructionEntry = value;
							}
						}else if(instruction.Parameter.Type == ParameterType.MotionSensor && instruction.Parameter.Mode != "DistanceSensorDefault"){
							// The first pass only records the reading as a baseline. Later passes
							// compare the current reading against it with the mode's closer,
							// further or change rule.
							if(!Single.IsNaN(execution.SensorValueOnInstructionEntry))
							{
								int currentParameterValue = (int)execution.SensorValueOnInstructionEntry;
								int value = 0;
								Int32.TryParse (param, out value);
								didStopLooping = WaitForController.ValidateDistanceSensorMode(instruction.Parameter.Mode, value, currentParameterValue);
							}
							else{
								float value = 0;
								Single.TryParse(param, out value);
								execution.SensorValueOnInstructionEntry = value;
							}
						}
						else{
							int iterations = 0;

							if( Int32.TryParse (param, out iterations) ) {
								didStopLooping = execution.Iterations > iterations;
							}
							else{
								// An unparsable count ends the loop instead of repeating forever.
								didStopLooping = true;
								UnityEngine.Debug.LogError("Loop Parameter Interpretation Critical Error : Cannot be parsed as Int");
							}
						}

						// An empty body completes even when the stop condition is false.
						if(didStopLooping || loopInstruction.IsEmpty ())
						{
							completionAction ();
						}else{
							AppManager.Instance.ExecutionEngine.ExecInstruction(loopInstruction.LeftMostInstructionInsideLoop, execution);
						}
					}
				};
			}

			// Start blocks have no action of their own, so they continue silently; any other
			// unhandled type is logged first.
			if (instruction.InstructionTypeDefinition.InstructionType != InstructionType.Start && instruction.InstructionTypeDefinition.InstructionType != InstructionType.StartOnMessage)
			{				
				UnityEngine.Debug.LogWarning(String.Format("...did not find any interpretation for instruction with name: {0} Continuing anyway", instruction.InstructionTypeDefinition.InstructionType.ToString()));
			}

			// there was no behaviour specified for this instruction type, lets just skip it
			return (test) => {
				completionAction();
			};
		}
	}
}
