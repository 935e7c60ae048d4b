/*
 * A motion sensor: the distance to the nearest object and the count of objects seen, as the hub
 * reports them; its value in the distance mode is the distance.
 */
namespace ZenvaRio
{
    public class LEGOMotionSensor : LEGOService
    {
        public LEGOMotionSensor(JSONNode jsonData, ILEGODevice legoDevice) : base(jsonData, legoDevice)
        {
        }

        public float Distance { get; private set; }

        public int Count { get; private set; }

        internal void DidUpdateDistance(JSONNode jsonData)
        {
            float oldDistance = Distance;
            Distance = jsonData.GetDictionary()["Distance"].GetFloat();
            _delegates.OfType<ILEGOMotionSensorDelegate>().ForEach(motionDelegate => motionDelegate.DidUpdateDistance(this, oldDistance, Distance));
        }

        internal void DidUpdateCount(JSONNode jsonData)
        {
            int oldCount = Count;
            Count = jsonData.GetDictionary()["Count"].GetInt();
            _delegates.OfType<ILEGOMotionSensorDelegate>().ForEach(motionDelegate => motionDelegate.DidUpdateCount(this, oldCount, Count));
        }
    }
}
