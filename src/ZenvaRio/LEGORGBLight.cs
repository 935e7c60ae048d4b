/*
 * The hub's light. The mode and the colour index are recorded and sent to the SDK, as the motor
 * does with its commands; the colour and index the hub reports come back through the callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenvaRio
{
    public class LEGORGBLight : LEGOService
    {
        public enum LERGBLightMode { LERGBLightModeDiscrete, LERGBLightModeAbsolute }

        private LERGBLightMode _rgbMode;
        private int _colorIndex;

        public LEGORGBLight(JSONNode jsonData, ILEGODevice legoDevice) : base(jsonData, legoDevice)
        {
        }

        public LERGBLightMode RGBMode
        {
            get { return _rgbMode; }
            // The field is set before the SDK call, so the getter returns the requested mode even
            // if the hub never confirms it; the enum goes out as its number in text, "0" for
            // discrete and "1" for absolute.
            set
            {
                _rgbMode = value;
                LEGOPlatformUtils.Windows.SDK.ServiceWrapper.SetRGBMode(Device.DeviceID, ConnectInfo.ConnectID, ((int)value).ToString());
            }
        }

        public int ColorIndex
        {
            get { return _colorIndex; }
            // Unlike RGBMode, this field is also overwritten by DidUpdateColorIndex, so once the
            // hub answers, the getter returns the reported index; setting the same value again
            // still sends a command.
            set
            {
                _colorIndex = value;
                LEGOPlatformUtils.Windows.SDK.ServiceWrapper.SetColorIndex(Device.DeviceID, ConnectInfo.ConnectID, value.ToString());
            }
        }

        public Color Color { get; private set; }

        public void ChangeToDefaultColor()
        {
            LEGOPlatformUtils.Windows.SDK.ServiceWrapper.SwitchToDefaultColor(Device.DeviceID, ConnectInfo.ConnectID);
        }

        internal void DidUpdateColor(JSONNode jsonData)
        {
            Dictionary<string, JSONNode> data = jsonData.GetDictionary();
            var oldColor = Color;
            // Channels arrive as integers and are divided by 255f to fit Color's 0 to 1 range,
            // e.g. Red 255, Green 165, Blue 0 gives (1, 0.647, 0).
            Color = new Color(data["Red"].GetInt() / 255f, data["Green"].GetInt() / 255f, data["Blue"].GetInt() / 255f);
            _delegates.OfType<ILEGORGBLightDelegate>().ForEach(lightDelegate => lightDelegate.DidUpdateColor(this, oldColor, Color));
        }

        internal void DidUpdateColorIndex(JSONNode jsonData)
        {
            int oldIndex = _colorIndex;
            // Writes the field rather than the property, so a reported index is not sent back to
            // the SDK as a new command.
            _colorIndex = jsonData.GetDictionary()["ColorIndex"].GetInt();
            _delegates.OfType<ILEGORGBLightDelegate>().ForEach(lightDelegate => lightDelegate.DidUpdateColorIndex(this, oldIndex, _colorIndex));
        }
    }
}
