/*
 * Builds the fixed list of hardware ports that an addressing mode can reach. ByPort gives the Left
 * and Right connectors of hubs One to Three, and ByHub gives one Internal port per hub. The motor
 * and sensor controllers in this document iterate the ByPort list to fan a command out to every
 * connector or to search across all of them.
 */
using System.Collections.Generic;
using System;
using Managers;
using Newtonsoft.Json;
using UI;
using UI.Panels;
using Hardware.Motors;
using ZenvaRio;

using UnityEngine;

namespace Hardware
{
	public class HardwareAddressing
	{
		public enum Mode
		{
			Unsupported = 0,
			ByPort      = 1,
			ByHub       = 2
		}
		public HardwareAddressing()
		{
		}

		/// <summary>
		/// Returns a new list on every call, so callers may change it freely. The order is hub One
		/// to Three, with Left before Right; any search that stops at the first match depends on
		/// this order.
		/// </summary>
		public static List<HardwarePort> ListOfAllHardwarePortsForAddressingMode(Mode mode)
		{
			List<HardwarePort> ports = new List<HardwarePort>();
			if (mode == Mode.ByPort)
			{
				ports.Add(new HardwarePort(HardwarePort.HardwarePortHub.One, HardwarePort.HardwarePortHubConnectorSide.Left ));
				ports.Add(new HardwarePort(HardwarePort.HardwarePortHub.One, HardwarePort.HardwarePortHubConnectorSide.Right ));
				ports.Add(new HardwarePort(HardwarePort.HardwarePortHub.Two, HardwarePort.HardwarePortHubConnectorSide.Left ));
				ports.Add(new HardwarePort(HardwarePort.HardwarePortHub.Two, HardwarePort.HardwarePortHubConnectorSide.Right ));
				ports.Add(new HardwarePort(HardwarePort.HardwarePortHub.Three, HardwarePort.HardwarePortHubConnectorSide.Left ));
				ports.Add(new HardwarePort(HardwarePort.HardwarePortHub.Three, HardwarePort.HardwarePortHubConnectorSide.Right ));
			}
			else if (mode == Mode.ByHub)
			{
				ports.Add(new HardwarePort(HardwarePort.HardwarePortHub.One, HardwarePort.HardwarePortHubConnectorSide.Internal ));
				ports.Add(new HardwarePort(HardwarePort.HardwarePortHub.Two, HardwarePort.HardwarePortHubConnectorSide.Internal ));
				ports.Add(new HardwarePort(HardwarePort.HardwarePortHub.Three, HardwarePort.HardwarePortHubConnectorSide.Internal ));
			}
			
			// Unsupported, or any value outside the enum, falls through both branches and gets an
			// empty list with a warning rather than an exception.
			if (ports.Count == 0) 
			{
				Debug.LogWarning(String.Format("No HardwarePorts for mode {0}", mode));
				
			}
			return ports;
		}
	}
}
