/*
 * Each test starts fresh, opens the connection dialog from the connection center and works with
 * the rows it lists for the SDK's simulated hubs. Connect taps a row and returns the connected hub
 * panel. The simulated hub is then driven directly (tilt, attached sensors, battery, button), and
 * the dialog rows, the hub panel and the sensor controller are read back after a few frames.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Managers;
using UI;
using Hardware;
using Hardware.Sensors;
using ZenvaRio;
using LegoDeviceSDK.Wrapper;
using Xunit;

/// <summary>Finding, connecting, renaming and reading hubs, against the simulated hub, through the connection dialog.</summary>
public class HubTests
{
	/// <summary>
	/// This is the first hub in the SDK's list, the one behind the single row that most tests work
	/// with.
	/// </summary>
	static SimulatedHub Hub { get { return LegoDeviceSDK.Wrapper.LegoDeviceSDK.Instance.Hubs[0]; } }

	static DetectedDevice OpenConnectionDialog ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		Harness.Click (ConnectionCenterPanel.Instance.ConnectPanelButton);
		Harness.Frames (3);
		// Find returns one row, which is enough while only one hub is listed.
		return Harness.Find<DetectedDevice> ();
	}

	static ConnectedHubPanel Connect (DetectedDevice row)
	{
		Harness.Tap (row.gameObject);
		Harness.Frames (3);
		return Harness.Find<ConnectedHubPanel> ();
	}

	[Fact]
	public void TheConnectionDialogListsEachHubWithItsName ()
	{
		DetectedDevice row = OpenConnectionDialog ();
		Assert.Single (Object.FindObjectsOfType<DetectedDevice> ());
		Assert.Equal ("Hub", row.DeviceName.text);
		Assert.Equal (DeviceState.DisconnectedAdvertising, row.Device.State);
		Assert.True (LegoDeviceSDK.Wrapper.LegoDeviceSDK.Instance.Scanning);

		// Refreshing must not list the hub twice.
		Harness.Click (Harness.Find<UI.Dialogs.HubDialogContainer> ().RefreshButton);
		Harness.Frames (2);
		Assert.Single (Object.FindObjectsOfType<DetectedDevice> ());

		RectTransform rows = Harness.Find<HubDialogPanel> ().ScrollRect.content;
		float top = rows.anchoredPosition.y;
		// Dragging a row 40 up scrolls the list by 40 instead of connecting the hub.
		Harness.Drag (row.gameObject, new Vector2 (900, 500), new Vector2 (900, 540));
		Assert.Equal (top + 40, rows.anchoredPosition.y);
		Assert.Equal (DeviceState.DisconnectedAdvertising, row.Device.State);

		Harness.Click (Harness.Find<DialogPanel> ().CloseButton);
		// Thirty frames pass before the rows are gone and the dialog canvas is hidden.
		Harness.Frames (30);
		Assert.False (Harness.Find<DetectedDevice> ());
		Assert.False (DialogManager.Instance.DialogCanvas.gameObject.activeSelf);
	}

	[Fact]
	public void TheHubListGrowsToHoldMoreHubsThanFitInIt ()
	{
		Harness.FreshUser ();
		Harness.Start ();
		var sdk = LegoDeviceSDK.Wrapper.LegoDeviceSDK.Instance;
		// Three more hubs, with IDs "2" to "4", join the SDK's list before the dialog opens.
		for (int i = 2; i <= 4; i++) sdk.Hubs.Add (new SimulatedHub (sdk, i.ToString (), "Hub " + i));
		Harness.Click (ConnectionCenterPanel.Instance.ConnectPanelButton);
		Harness.Frames (3);
		Assert.Equal (4, Object.FindObjectsOfType<DetectedDevice> ().Length);
		// The list content is 70 high per row, so four hubs give 280.
		Assert.Equal (4 * 70, Harness.Find<HubDialogPanel> ().ScrollRect.content.sizeDelta.y);
	}

	[Fact]
	public void TappingAHubConnectsItShowsItsPortsAndBatteryAndTheDisconnectButtonDropsIt ()
	{
		DetectedDevice row = OpenConnectionDialog ();
		ConnectedHubPanel panel = Connect (row);
		// After the tap the simulated hub reports state 4, the same ConnectedState the hub layer
		// tests give an appearing device.
		Assert.Equal (4, Hub.State);
		Assert.Equal (DeviceState.InterrogationFinished, row.Device.State);
		Assert.Equal ("icn_small_motor@2x", panel.PortOneImageView.sprite.name);
		Assert.Equal ("icn_small_tilt_neutral@2x", panel.PortTwoImageView.sprite.name);
		Assert.True (row.BatteryLevelImage.enabled);
		Assert.Equal ("Battery4@2x", row.BatteryLevelImage.sprite.name);
		// Port one, left side, resolves to the connected device.
		Assert.Same (row.Device, new HardwarePort (HardwarePort.HardwarePortHub.One, HardwarePort.HardwarePortHubConnectorSide.Left).AttachedHub ());

		Harness.Click (row.DisconnectDeviceButton);
		Harness.Frames (3);
		Assert.False (Harness.Find<ConnectedHubPanel> ());
		Assert.Equal (0, ConnectionCenterPanel.Instance.NumberOfConnectedHubs ());
		Assert.Equal (DeviceState.DisconnectedAdvertising, row.Device.State);
		// Disconnecting removes the panel and drops the connected count to 0, and the device goes
		// back to advertising with no services.
		Assert.Empty (row.Device.Services);
		Assert.False (Harness.Logged ("Exception"));
	}

	[Fact]
	public void ALongPressOnAConnectedHubRenamesIt ()
	{
		DetectedDevice row = OpenConnectionDialog ();
		Connect (row);
		ExecuteEvents.Execute (row.gameObject, new PointerEventData (EventSystem.current), ExecuteEvents.pointerDownHandler);
		// Holding the pointer down for 70 frames without releasing focuses the name field.
		Harness.Frames (70);
		Assert.True (row.DeviceNameInput.isFocused);

		// The name contains quotes and brackets, and it must reach the simulated hub, the device
		// and the row label unchanged, with the hub still connected.
		Harness.Type (row.DeviceNameInput, "Rover \"2\" [a]");
		ExecuteEvents.Execute (row.gameObject, new PointerEventData (EventSystem.current), ExecuteEvents.pointerUpHandler);
		Harness.Frames (40);
		Assert.Equal ("Rover \"2\" [a]", Hub.Name);
		Assert.Equal ("Rover \"2\" [a]", row.Device.DeviceName);
		Assert.Equal ("Rover \"2\" [a]", row.DeviceName.text);
		Assert.Equal (4, Hub.State);
	}

	[Fact]
	public void TheHubPanelFollowsTheSensorsTheBatteryAndTheButton ()
	{
		DetectedDevice row = OpenConnectionDialog ();
		ConnectedHubPanel panel = Connect (row);
		// Each change on the simulated hub shows after two frames. Tilt 9 gives the down icon, and
		// a motion sensor at 0 with distance 4 takes over port one's icon and label. Battery 20
		// shows the Battery1 sprite, and a pressed button turns the row light green.
		Hub[1].Tilt (9);
		Hub.Attach (0, IOType.LEIOTypeMotionSensor).SetDistance (4);
		Hub.SetBatteryLevel (20);
		Hub.PressButton (true);
		Harness.Frames (2);
		Assert.Equal ("icn_small_tilt_down@2x", panel.PortTwoImageView.sprite.name);
		Assert.Equal ("icn_small_distance@2x", panel.PortOneImageView.sprite.name);
		Assert.Equal ("4", panel.PortOneValueLabel.text);
		Assert.Equal ("Battery1@2x", row.BatteryLevelImage.sprite.name);
		Assert.Equal (Consts.LightGreenColor, row.Background.color);
	}

	[Fact]
	public void SensorsKeepReportingAfterTheHubReconnects ()
	{
		DetectedDevice row = OpenConnectionDialog ();
		Connect (row);
		// Before the disconnect, the controller reads 0 for the tilt.
		Assert.Equal (0, SensorController.Instance.CurrentTiltSensorValue (null));
		Harness.Click (row.DisconnectDeviceButton);
		Harness.Frames (2);
		Connect (row);

		int reported = -1;
		// The observer is added after the reconnect, so the test checks that the controller still
		// receives updates from the hub once it is connected again.
		SensorController.Instance.AddObserver (new Observer (value => reported = value));
		Hub[1].Tilt (7);
		Harness.Frames (2);
		Assert.Equal (7, reported);
		Assert.Equal (7, SensorController.Instance.CurrentTiltSensorValue (null));
	}

	class Observer : ISensorControllerObserver
	{
		readonly System.Action<int> seen;
		public Observer (System.Action<int> seen) { this.seen = seen; }
		/// <summary>
		/// Each new value is written into the test's local variable through the stored action.
		/// </summary>
		public bool DidUpdateValueData (SensorController controller, int newValue, HardwarePort port, IOType type) { seen (newValue); return false; }
	}
}
