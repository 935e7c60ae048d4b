/*
 * Declares the tilt-sensor callbacks that LEGOTiltSensor raises on its registered delegates, each
 * with the sensor and the old and new angle, crash counts or direction, on top of the general
 * service callbacks.
 */
namespace ZenvaRio
{
    /// <summary>
    ///  Delegate from the LEGO Tilt Sensor
    /// </summary>
    public interface ILEGOTiltSensorDelegate : ILEGOServiceDelegate
    {
        void DidUpdateAngle(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LEGOTiltSensorAngle oldAngle, LEGOTiltSensor.LEGOTiltSensorAngle newAngle);

        void DidUpdateCrash(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LEGOTiltSensorCrash oldCrashValue, LEGOTiltSensor.LEGOTiltSensorCrash newCrashValue);

        void DidUpdateDirection(LEGOTiltSensor tiltSensor, LEGOTiltSensor.LETiltSensorDirection oldDirection, LEGOTiltSensor.LETiltSensorDirection newDirection);
    }
}
