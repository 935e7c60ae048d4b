/*
 * The hub layer is fed the JSON messages the hub's SDK would send: a device appears, five services
 * are added by connect ID, hub index and IO type, and then value updates arrive on the callback
 * objects. The asserts check which service class each type produces, which services count as
 * internal, and that each update lands on the service with the matching connect ID.
 */
using System.Linq;
using Managers;
using ZenvaRio;
using Xunit;

/// <summary>The hub layer's services, fed the calls the hub's SDK makes on the start's hub object.</summary>
public class HubLayerTests
{
	/// <summary>
	/// Every call targets device hub1, with fixed hardware and software revisions.
	/// </summary>
	static void AddService (string connectID, string hubIndex, int type)
	{
		Harness.Find<LEGODeviceCallbacks> ().LEDeviceDidAddService ("{\"DeviceID\": \"hub1\", \"ConnectInfo\": {\"ConnectID\": \"" + connectID + "\", \"HubIndex\": \"" + hubIndex + "\", \"HardwareRevision\": \"1\", \"SoftwareRevision\": \"1\", \"Type\": " + type + "}}");
	}

	[Fact]
	public void EachIOTypeGetsItsServiceAndItsUpdates ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		var manager = (LEGODeviceManager)AppManager.Instance.LEGODeviceManager;
		manager.LEDeviceManagerDeviceDidAppear ("{\"DeviceID\": \"hub1\", \"DeviceName\": \"Hub\", \"ConnectedState\": 4}");
		AddService ("1", "0", 0x22);
		AddService ("2", "1", 0x23);
		AddService ("3", "6", 0x17);
		AddService ("4", "5", 0x24);
		AddService ("5", "0", 0x01);

		ILEGOService[] services = manager.FindLegoDevice ("hub1").Services;
		// Services come back in the order they were added, so the expected classes line up with
		// the calls above.
		Assert.Equal (new[] { typeof (LEGOTiltSensor), typeof (LEGOMotionSensor), typeof (LEGORGBLight), typeof (LEGOService), typeof (LEGOMotor) }, services.Select (s => s.GetType ()));
		Assert.Equal (new[] { false, false, true, true, false }, services.Select (s => s.IsInternalService));

		var callbacks = Harness.Find<LEGOServiceCallbacks> ();
		callbacks.LETiltSensorDidUpdateDirection ("{\"DeviceID\": \"hub1\", \"ConnectID\": \"1\", \"Direction\": 7}");
		// Both updates go to connect ID 1, so the tilt service ends up holding both a direction
		// and a value.
		callbacks.LEServiceDidUpdateValueData ("{\"DeviceID\": \"hub1\", \"ConnectID\": \"1\", \"Value\": 7}");
		callbacks.LEMotionSensorDidUpdateDistance ("{\"DeviceID\": \"hub1\", \"ConnectID\": \"2\", \"Distance\": 4.5}");
		callbacks.LEServiceDidUpdateInputFormat ("{\"DeviceID\": \"hub1\", \"ConnectID\": \"2\", \"InputFormat\": {\"Mode\": 0, \"DeltaInterval\": 1, \"NotificationsEnabled\": true}}");
		var tilt = (LEGOTiltSensor)services[0];
		Assert.Equal (LEGOTiltSensor.LETiltSensorDirection.LETiltSensorDirectionLeft, tilt.Direction);
		Assert.Equal (7f, tilt.Value);
		Assert.Equal (4.5f, ((LEGOMotionSensor)services[1]).Distance);
		// The motion sensor is also a LEGOService, and its input format carries the notifications
		// flag from the update.
		Assert.True (((LEGOService)services[1]).InputFormat.NotificationsEnabled);
	}
}
