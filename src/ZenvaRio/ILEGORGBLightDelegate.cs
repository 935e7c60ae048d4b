using System;
using UnityEngine;

namespace ZenvaRio
{
    /// <summary>
    ///  Delegate from the LEGO RGB Light
    /// </summary>

	public interface ILEGORGBLightDelegate : ILEGOServiceDelegate
    {
        
        /// <summary>
        ///  Tells the delegate that the rgb color  of a RGB Light changed
        /// </summary>
        void DidUpdateColor(LEGORGBLight rgbLight, Color oldColor, Color newColor);

        /// <summary>
        ///  Tells the delegate that the rgb color index (RGB Color) of the RGB Light changed
        /// </summary>
        void DidUpdateColorIndex(LEGORGBLight rgbLight, int oldColorIndex, int newColorIndex);

    }
}
