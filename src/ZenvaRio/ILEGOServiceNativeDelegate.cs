namespace ZenvaRio
{
    /// <summary>
    ///  What the native SDK calls about one service, each with the JSON of the change
    /// </summary>
    public interface ILEGOServiceNativeDelegate
    {
        void LEServiceUpdateServiceData(string jsonData);
        void LEServiceDidUpdateInputFormat(string jsonData);
        void LEServiceDidUpdateValueData(string jsonData);
        void LERGBLightDidUpdateColor(string jsonData);
        void LERGBLightDidUpdateColorIndex(string jsonData);
        void LEMotionSensorDidUpdateCount(string jsonData);
        void LEMotionSensorDidUpdateDistance(string jsonData);
        void LECurrentSensorDidUpdateMilliAmp(string jsonData);
        void LETiltSensorDidUpdateDirection(string jsonData);
        void LETiltSensorDidUpdateCrash(string jsonData);
        void LETiltSensorDidUpdateAngle(string jsonData);
        void LEVoltageSensorDidUpdateMilliVolts(string jsonData);
    }
}
