/*
 * Singleton that drives LEGO motors by port and remembers the last options used on each of the six
 * ByPort ports. RunMotorWithOptions merges a request with the stored options, stores the result
 * and starts the motor. When a time is given, it hands a stop-and-complete callback to
 * WaitForController. An execution-stopped notification brakes every port.
 */
using System.Collections.Generic;
using System;
using System.Timers;
using Hardware;
using Hardware.Motors;
using Model;
using ZenvaRio;

namespace Hardware.Motors
{
	public class MotorController
	{
		/// <summary>
		/// Keyed by value-equal HardwarePort, so any new port with the same hub and side finds its
		/// entry. Only the six ByPort ports are ever added.
		/// </summary>
		private Dictionary<HardwarePort, MotorOptions> sharedMotorOptionsDictionary;
		private static MotorController instance;

		private MotorController ()
		{
			this.sharedMotorOptionsDictionary = new Dictionary<HardwarePort, MotorOptions>();
			MotorOptions options = MotorOptions.DefaultOptions();
			// Each port gets its own copy of the defaults, so a later merge on one port does not
			// touch another.
			foreach (HardwarePort port in HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort))
			{
				this.SetOptions(MotorOptions.OptionsFromOptions(options), port);
			}
			Messaging.NotificationCenter.Instance.ExecutionWasStopped += StopAllMotors;
		}

		public static Hardware.Motors.MotorController Instance {
			get { 
				if (instance == null) {
					instance = new MotorController();
				}
				return instance;
			}
		}

		public void RunMotorWithOptions(MotorOptions options, IInstruction instruction, Action completionAction)
		{
			// No port means all ports: the request is repeated for each ByPort port. Only the
			// first call gets completionAction, so it runs once, timed by the first port.
			if (options.Port == null)
			{
				bool firstTime = true;
				foreach (HardwarePort p in HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort))
				{
					MotorOptions theOptions = MotorOptions.OptionsFromOptions(options);
					theOptions.Port = p;
					if (firstTime) {
						RunMotorWithOptions(theOptions, instruction, completionAction);
						firstTime = false;
					}
					else
					{
						RunMotorWithOptions(theOptions, instruction, null);
					}
				}
			}
			else
			{
				HardwarePort port = options.Port;
				LEGOMotor motor = port.AttachedMotor();
				MotorOptions startingOptions = OptionsFromPort(port);
				// Unset fields fall back to this port's stored options. For example, stored speed
				// 8 and Left, with a request of speed -1, Right and time 2, gives speed 8, Right
				// and time 2, run at raw speed 80 in direction 2.
				MotorOptions mergedOptions = MotorOptions.OptionsFromMerging(options, startingOptions);
				// Stored before the motor check, so the merge holds for later calls even when no
				// motor is attached. SetOptions drops the time, so a time never carries over to
				// the next call.
				this.SetOptions(mergedOptions, port);
				
				if (motor != null)
				{
					// Left maps to motor direction 1; every other value maps to 2.
					LEGOMotor.MotorDirection direction = (LEGOMotor.MotorDirection)(mergedOptions.Direction == MotorOptions.MotorOptionsDirection.MotorOptionsDirectionLeft ? 1 : 2);
					motor.Run(direction, mergedOptions.RawSpeed);
				}
				

				// Without a time the motor keeps running and completion fires at once, inside this
				// call.
				if (mergedOptions.Time != MotorOptions.MotorTimeNotSpecified)
				{
					WaitForController.Instance.InitWithInstruction(instruction, mergedOptions.Time.ToString(), () =>
                                                                   {                                                                       
                                                                       this.StopMotorOnPort(port);
                                                                       if (completionAction != null)
                                                                       {
                                                                           completionAction();
                                                                       }
								});
				}
				else if (completionAction != null)
				{
					completionAction();
				}
			}		
		}

		public void StopMotorOnPort(HardwarePort port)
		{
			if (port == null)
			{
			    // A null port brakes all six ByPort ports.
			    StopAllMotors(this,  EventArgs.Empty); 
			}
			else 
			{
				LEGOMotor motor =  port.AttachedMotor();
				if (motor != null) 
				{
					motor.Brake();
				}
			}
		}

		private void StopAllMotors(object sender, EventArgs e)
		{
			foreach (HardwarePort p in HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort))
			{
				this.StopMotorOnPort(p);
			}
		}

		private void MotorTimeOut(HardwarePort port, Action completionAction)
		{
			this.StopMotorOnPort(port);
			if (completionAction != null)
			{
				completionAction();
			}
			
		}

		public MotorOptions OptionsFromPort(HardwarePort port)
		{
			// Throws KeyNotFoundException for a port outside the ByPort set, such as an Internal
			// one.
			MotorOptions options = this.sharedMotorOptionsDictionary[port];
			
			if (options == null)
			{
				UnityEngine.Debug.LogError(String.Format("MotorOptions for port {0} equals null!", port));
			}
			return options;
		}
		
		private void SetOptions(MotorOptions options, HardwarePort hardwarePort)
		{
			// Stores a copy, so later changes to the caller's object leave the stored entry alone.
			MotorOptions newOptions = MotorOptions.OptionsFromOptions(options);
			newOptions.Port = hardwarePort;
			newOptions.Time = MotorOptions.MotorTimeNotSpecified;
			
			this.sharedMotorOptionsDictionary[hardwarePort] = newOptions;
		}

	}
}
