/*
 * Reads a service's identifying fields from a parsed JSON dictionary once, at construction.
 * ConnectID, HubIndex and both revisions are read as strings and Type as an int cast to IOType.
 * None of the keys is checked first, so all five are expected.
 */
using System;
using System.Text;

namespace ZenvaRio
{
    public class LEGOConnectInfo
    {
        public LEGOConnectInfo(JSONNode jsonData)
        {
            var data = jsonData.GetDictionary();

            ConnectID = data["ConnectID"].GetString();
            HubIndex = data["HubIndex"].GetString();
            HardwareRevision = data["HardwareRevision"].GetString();
            SoftwareRevision = data["SoftwareRevision"].GetString();
            Type = (IOType)data["Type"].GetInt();
        } 

        #region properties

        public string ConnectID { get; private set; }

        public string HubIndex { get; private set; }

        public string HardwareRevision { get; private set; }

        public string SoftwareRevision { get; private set; }

        public IOType Type { get; private set; }

        #endregion
    }
}
