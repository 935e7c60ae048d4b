/*
 * Identifies one connector by hub and side, and resolves it through a connection center to the
 * attached LEGO device, service or motor. A port behaves as a value: Equals, GetHashCode and ==
 * compare only Hub and ConnectorSide, so separately built ports act as the same dictionary key.
 * ToJson and ReadPortObject round-trip those two fields as integers under the names PortNumber and
 * ConnectorSide.
 */
using System;
using Newtonsoft.Json;
using Hardware;
using Managers;
using UI.Panels;
using ZenvaRio;

namespace Hardware
{
	public class HardwarePort
	{
		/// <summary>
		/// Source of devices for AttachedHub. It may be null, in which case the panel singleton is
		/// looked up again on each call.
		/// </summary>
		private UI.Panels.IConnectionCenter connectionCenter;
		
		public enum HardwarePortHub
		{
			One   = 1,
			Two   = 2,
			Three = 3
		}
		
		public enum HardwarePortHubConnectorSide
		{
			Left      = 0,
			Right     = 1,
			Internal  = 2
		}
		
		public HardwarePort.HardwarePortHub Hub {get; set;}
		public HardwarePort.HardwarePortHubConnectorSide ConnectorSide {get; set;}

		/// <summary>
		/// Captures the panel singleton as it is at construction time; if it is still null then,
		/// AttachedHub retries it on every call.
		/// </summary>
		public HardwarePort(HardwarePort.HardwarePortHub hub, HardwarePort.HardwarePortHubConnectorSide side)
		{
			Initialize(hub, side, UI.ConnectionCenterPanel.Instance);
		}
		
		public HardwarePort(HardwarePort.HardwarePortHub hub, HardwarePort.HardwarePortHubConnectorSide side, IConnectionCenter connCenter)
		{
			Initialize(hub, side, connCenter);
		}
		
		private void Initialize(HardwarePort.HardwarePortHub hub, HardwarePort.HardwarePortHubConnectorSide side, IConnectionCenter connCenter)
		{
			this.Hub 			 = hub;
			this.ConnectorSide 	 = side;
			this.connectionCenter = connCenter;
		}

		public bool HasServiceConnected(ZenvaRio.ILEGOService service)
		{
			ILEGODevice device = AttachedHub();
			if (device != null )
			{
				foreach (ILEGOService legoService in device.Services)
				{
					// A service counts as connected only when it equals the given one and its
					// HubIndex, parsed as an integer, equals the side's enum value: 0 for Left, 1
					// for Right, 2 for Internal.
					if (legoService.Equals(service) && int.Parse(legoService.ConnectInfo.HubIndex) == (int)this.ConnectorSide)
					{
						return true;
					}
				}
			}		
			return false;
		}

		/// <summary>
		/// Returns the first service on this port's hub whose HubIndex matches the connector side,
		/// or null when there is no hub or no match.
		/// </summary>
		public ZenvaRio.LEGOService AttachedService()
		{
			ILEGODevice device = AttachedHub();
			if (device != null )
			{
				foreach (LEGOService legoService in device.Services)
				{
    				if (int.Parse(legoService.ConnectInfo.HubIndex) == (int)this.ConnectorSide)
					{
						return legoService;
					}
				}
			}		
			return null;
		}
		
		public LEGOMotor AttachedMotor()
		{
			LEGOService service = AttachedService();
			// Null when nothing is attached or when the attached service is not a motor.
			LEGOMotor motor = service as LEGOMotor;
			if (motor != null)
			{
				return motor;
			}			
			return null;
		}
		public ILEGODevice AttachedHub()
		{
			// Hub One to Three map to device indices 0 to 2. Any other value, such as the 0 that
			// ReadPortObject starts from, leaves 100, which is passed on unchanged.
			int hubIndex = 100;
			switch (this.Hub) {
				case HardwarePort.HardwarePortHub.One:
					hubIndex = 0;
					break;
				case HardwarePort.HardwarePortHub.Two:
					hubIndex = 1;
					break;
				case HardwarePort.HardwarePortHub.Three:
					hubIndex = 2;
					break;
			}
			
			UI.Panels.IConnectionCenter center = this.connectionCenter ?? UI.ConnectionCenterPanel.Instance;
			if (center == null) {
				return null;
			}
			return center.GetDeviceAtHubIndex(hubIndex);
		}
		
		public override int GetHashCode() 
		{
			// Equal ports always hash equally because both methods use the same two fields.
			// Distinct ports can collide: One/Left gives 1 ^ 0 = 1, and Three/Internal gives 3 ^ 2
			// = 1.
			return (int)this.Hub ^ (int)this.ConnectorSide;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
		
			HardwarePort p = obj as HardwarePort;
			// Casting to object keeps this test from calling the overloaded == operator.
			if ((object) p == null)
				return false;

			return (this.Hub == p.Hub) && (this.ConnectorSide == p.ConnectorSide);
		}

		public bool Equals(HardwarePort p)
		{
			// This null check goes through the overloaded == below, which compares references
			// first and so does not recurse.
			if (p == null)
				return false;
			return (this.Hub == p.Hub) && (this.ConnectorSide == p.ConnectorSide);
		}
		
		public override string ToString()
		{
			string output = string.Format("<{0}: ", this.GetType().Name);
			output += string.Format("this.hub = {0}", this.Hub.ToString());
			output += string.Format("this.connectorSide={0}", this.ConnectorSide.ToString());
			output += ">";
			return output;
		}

		public void ToJson(JsonWriter writer) {
			writer.WriteStartObject();
			
			writer.WritePropertyName("PortNumber");
			writer.WriteValue((int)this.Hub);
			
			writer.WritePropertyName("ConnectorSide");
			writer.WriteValue((int)this.ConnectorSide);
			
			writer.WriteEndObject();
		}

		public static HardwarePort ReadPortObject(JsonReader reader) {
			// Starts from Hub 0, which is outside the enum, and Left. A missing or unparsable
			// PortNumber therefore leaves a port that AttachedHub cannot resolve.
			HardwarePort port = new HardwarePort(0, HardwarePort.HardwarePortHubConnectorSide.Left);
			// Reads until the first EndObject token, taking each value through ToString so that
			// both integer and string tokens parse. Unknown properties are skipped.
			while (reader.Read()) {			
				if (reader.TokenType == JsonToken.PropertyName && (string) reader.Value == "PortNumber") {
					if (reader.Read()) {
						int portNumber = 0;
						if (int.TryParse(reader.Value.ToString(), out portNumber)) {
							port.Hub = (HardwarePortHub)portNumber;
						}
					}
				} else if (reader.TokenType == JsonToken.PropertyName && (string) reader.Value == "ConnectorSide") {
					if (reader.Read()) {
						int connectorSide = 0;
						if (int.TryParse(reader.Value.ToString(), out connectorSide)) {
							port.ConnectorSide = (HardwarePortHubConnectorSide)connectorSide;
						}
					}
				}
				if (reader.TokenType == JsonToken.EndObject) {
					break;
				}
			}
			return port;
		}

		public static bool operator ==(HardwarePort a, HardwarePort b)
		{
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(a, b))
			{
				return true;
			}
			
			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}
			
			// Return true if the fields match:
			return a.Hub == b.Hub && a.ConnectorSide == b.ConnectorSide;
		}
		
		public static bool operator !=(HardwarePort a, HardwarePort b)
		{
			return !(a == b);
		}

	};
};
