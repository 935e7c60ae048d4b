/*
 * How a service reports its value: the sensor mode, the smallest change that is reported, and
 * whether the hub sends notifications at all. Read from the SDK's JSON, and written back to it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenvaRio
{
    public class LEGOInputFormat
    {
        public LEGOInputFormat(int mode, int deltaInterval, bool notificationsEnabled)
        {
            Mode = mode;
            DeltaInterval = deltaInterval;
            NotificationsEnabled = notificationsEnabled;
        }

        public int Mode { get; private set; }

        public int DeltaInterval { get; private set; }

        public bool NotificationsEnabled { get; private set; }

        public static LEGOInputFormat FromJSON(JSONNode jsonData)
        {
            var data = jsonData.GetDictionary();
            return new LEGOInputFormat(data["Mode"].GetInt(), data["DeltaInterval"].GetInt(), data["NotificationsEnabled"].GetBool());
        }

        public string ToJSON()
        {
            var data = new Dictionary<string, object>
            {
                { "Mode", Mode },
                { "DeltaInterval", DeltaInterval },
                { "NotificationsEnabled", NotificationsEnabled }
            };
            return JsonConvert.SerializeObject(data);
        }
    }
}
