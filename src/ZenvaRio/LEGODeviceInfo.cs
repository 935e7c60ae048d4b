/*
 * Holds four revision and manufacturer strings read from a JSON dictionary.
 * LEGODevice.UpdateDeviceData builds a fresh instance and uses IsEqual against the stored one to
 * decide whether to notify.
 */
using UnityEngine;

namespace ZenvaRio
{
    /// <summary>
    ///  Provides information about a Device Information Service that is advertised by a LEGO device.
    /// </summary>
    public class LEGODeviceInfo
    {
        public LEGODeviceInfo(JSONNode jsonData)
        {
            var data = jsonData.GetDictionary();

            FirmwareRevision = data["FirmwareRevision"].GetString();
            HardwareRevision = data["HardwareRevision"].GetString();
            SoftwareRevision = data["SoftwareRevision"].GetString();
            ManufacturerName = data["ManufacturerName"].GetString();
        }
        
        public string FirmwareRevision { get; private set; }

        public string HardwareRevision { get; private set; }

        public string SoftwareRevision { get; private set; }

        public string ManufacturerName { get; private set; }

        /// <summary>
        /// Compares all four strings with ordinal ==, so a difference only in letter case counts as
        /// a change. A null argument gives false.
        /// </summary>
        public bool IsEqual(LEGODeviceInfo deviceInfo)
        {
            if (deviceInfo == null)
                return false;

            return FirmwareRevision == deviceInfo.FirmwareRevision &&
                   HardwareRevision == deviceInfo.HardwareRevision &&
                   SoftwareRevision == deviceInfo.SoftwareRevision &&
                   ManufacturerName == deviceInfo.ManufacturerName;
        }
    }
}
