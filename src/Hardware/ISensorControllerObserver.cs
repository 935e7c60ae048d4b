/*
 * Interface through which a sensor controller hands each new reading, with its port and sensor
 * type, to an observer.
 */
using ZenvaRio;

namespace Hardware {
    public interface ISensorControllerObserver {
        /**
        @brief This method is called when new Sensor Data arrives
        @param controller The Sensor Controller Object
        @param newValue The value for the sensor
        @param port The port which received the data
        @param type The IOType of the sensor
        @return True if it should detect further values, false if value should be locked on start value
        */
        bool DidUpdateValueData(Hardware.Sensors.SensorController controller, int newValue, HardwarePort port, IOType type);
    }
}
