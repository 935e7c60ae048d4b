/*
 * Singleton that sets the colour of the RGB light on connected LEGO devices, either on every
 * device or only on the hub a port resolves to. Creating it switches the lights of
 * already-interrogated devices to discrete mode. A program-stopped notification returns every
 * light to its default colour.
 */
using System;
using Model;
using ZenvaRio;
using Hardware;
using Hardware.Motors;
using Managers;

public class RGBLightController
{
	private static RGBLightController instance;

	private RGBLightController ()
	{
		Messaging.NotificationCenter.Instance.ProgramDidStopRunning += ProgramDidStopRunning;
		foreach (LEGODevice device in Managers.AppManager.Instance.LEGODeviceManager.DevicesInState(DeviceState.InterrogationFinished)) {
			LEGORGBLight light = RGBLightForDevice(device);
			if (light != null) {
				light.RGBMode = LEGORGBLight.LERGBLightMode.LERGBLightModeDiscrete;
			}
		}
	}

	public static RGBLightController Instance {
		get { 
			if (instance == null) {
				instance = new RGBLightController();
			}

			return instance;
		}
	}

	private void ProgramDidStopRunning(object sender, EventArgs e)
	{
		foreach (LEGODevice device in Managers.AppManager.Instance.LEGODeviceManager.DevicesInState(DeviceState.InterrogationFinished))
		{
			LEGORGBLight light = RGBLightForDevice(device);
			if (light != null)
			{
				light.ChangeToDefaultColor();
			}
		}
	}

	public void SetColorNumber(int colorNumber, HardwarePort port)
	{	
		// Values above 10 are capped at 10; lower values, including negatives, pass through
		// unchanged.
		if (colorNumber > 10)
		{
			colorNumber = 10;
		}

		foreach (LEGODevice device in Managers.AppManager.Instance.LEGODeviceManager.DevicesInState(DeviceState.InterrogationFinished))
		{
			LEGORGBLight light  = RGBLightForDevice(device);	

			if (light != null)
			{
				if (port == null) 
				{
					light.ColorIndex = colorNumber;					
				}
				else
				{
					// Matches by DeviceID, so only the light on the port's own hub changes.
					if (port.AttachedHub() != null && port.AttachedHub().DeviceID == device.DeviceID)
					{
						light.ColorIndex = colorNumber;	
					}
				}
			}
		}
	}
	
	private LEGORGBLight RGBLightForDevice(ILEGODevice device)
	{
		foreach (LEGOService service in device.Services) 
		{		
			if (service.ConnectInfo.Type == IOType.LEIOTypeRGBLight)
			{
				// The first RGB light service wins; the result is null if that service is not a
				// LEGORGBLight.
				return service as LEGORGBLight;			
			}
		}
		return null;
		
	}
}
