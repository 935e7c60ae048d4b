/*
 * The base of every hub service. It reads its ConnectInfo from the LEDeviceDidAddService payload,
 * keeps the state, input format and latest value the SDK reports, and tells its delegates of each
 * change. CreateLEGOService picks the subclass for the IO type; types without one get this class.
 */
using System.Collections.Generic;

namespace ZenvaRio
{
    public class LEGOService : ILEGOServiceExtended
    {
        /// <summary>
        /// Holds delegates of every kind: subclasses pick out their own with OfType, while the base
        /// callbacks go to all of them.
        /// </summary>
        protected readonly List<ILEGOServiceDelegate> _delegates = new List<ILEGOServiceDelegate>();
        private ServiceState _state;

        public LEGOService(JSONNode jsonData, ILEGODevice legoDevice)
        {
            Device = legoDevice;
            // The payload must hold a ConnectInfo entry; a missing key throws from the dictionary
            // lookup.
            ConnectInfo = new LEGOConnectInfo(jsonData.GetDictionary()["ConnectInfo"]);
        }

        public static LEGOService CreateLEGOService(JSONNode jsonData, ILEGODevice legoDevice)
        {
            // ConnectInfo is parsed here only to choose the subclass; the chosen constructor
            // parses it again for itself.
            var connectInfo = new LEGOConnectInfo(jsonData.GetDictionary()["ConnectInfo"]);
            switch (connectInfo.Type)
            {
                case IOType.LEIOTypeMotor: return new LEGOMotor(jsonData, legoDevice);
                case IOType.LEIOTypeVoltage: return new LEGOVoltageSensor(jsonData, legoDevice);
                case IOType.LEIOTypeCurrent: return new LEGOCurrentSensor(jsonData, legoDevice);
                case IOType.LEIOTypeRGBLight: return new LEGORGBLight(jsonData, legoDevice);
                case IOType.LEIOTypeTiltSensor: return new LEGOTiltSensor(jsonData, legoDevice);
                case IOType.LEIOTypeMotionSensor: return new LEGOMotionSensor(jsonData, legoDevice);
                default: return new LEGOService(jsonData, legoDevice);
            }
        }

        public ILEGODevice Device { get; private set; }

        public LEGOConnectInfo ConnectInfo { get; private set; }

        /// <summary>
        /// Strips the enum prefix from the type's name, e.g. IOType.LEIOTypeTiltSensor gives
        /// "TiltSensor".
        /// </summary>
        public string ServiceName { get { return ConnectInfo.Type.ToString().Replace("LEIOType", string.Empty); } }

        /// <summary>
        /// HubIndex is compared as text: only "0" and "1" count as external ports, and any other
        /// index, including null or an empty string, counts as internal.
        /// </summary>
        public bool IsInternalService { get { return ConnectInfo.HubIndex != "0" && ConnectInfo.HubIndex != "1"; } }

        public float Value { get; protected set; }

        public LEGOInputFormat InputFormat { get; private set; }

        /// <summary>
        /// Mode 0, reporting every change of 1, with notifications on; LEGOTiltSensor overrides
        /// this with mode 1.
        /// </summary>
        public virtual LEGOInputFormat DefaultInputFormat { get { return new LEGOInputFormat(0, 1, true); } }

        public ServiceState State
        {
            get { return _state; }
            // Delegates hear of a change only when the value differs, so setting the same state
            // twice notifies them once.
            set
            {
                var oldState = _state;
                _state = value;
                if (oldState != value)
                    _delegates.ForEach(serviceDelegate => serviceDelegate.DidChangeState(this, oldState, value));
            }
        }

        /// <summary>
        /// Adding the same delegate twice keeps one entry, so each callback reaches it once;
        /// removing one that was never added does nothing.
        /// </summary>
        public void RegisterDelegate(ILEGOServiceDelegate serviceDelegate)
        {
            if (!_delegates.Contains(serviceDelegate))
                _delegates.Add(serviceDelegate);
        }

        public void UnregisterDelegate(ILEGOServiceDelegate serviceDelegate)
        {
            _delegates.Remove(serviceDelegate);
        }

        /// <summary>
        ///  Asks the hub for this format; the hub answers with LEServiceDidUpdateInputFormat.
        /// </summary>
        public void UpdateInputFormat(LEGOInputFormat inputFormat)
        {
            // Only sends the request, so InputFormat keeps its old value until
            // DidUpdateInputFormat reads the answer.
            LEGOPlatformUtils.Windows.SDK.ServiceWrapper.UpdateInputFormat(Device.DeviceID, ConnectInfo.ConnectID, inputFormat.ToJSON());
        }

        public void DidUpdateInputFormat(JSONNode jsonData)
        {
            // InputFormat is null until the first answer, so the first notification passes null as
            // the old format.
            var oldFormat = InputFormat;
            InputFormat = LEGOInputFormat.FromJSON(jsonData.GetDictionary()["InputFormat"]);
            _delegates.ForEach(serviceDelegate => serviceDelegate.DidUpdateInputFormat(this, oldFormat, InputFormat));
        }

        public virtual void UpdateServiceData(JSONNode jsonData)
        {
            var data = jsonData.GetDictionary();
            // A payload without ServiceData, or without a Value inside it, leaves Value unchanged;
            // this method notifies no delegate either way.
            if (data.ContainsKey("ServiceData") && data["ServiceData"].GetDictionary().ContainsKey("Value"))
                Value = data["ServiceData"].GetDictionary()["Value"].GetFloat();
        }

        public void DidUpdateValueData(JSONNode jsonData)
        {
            // Unlike State, every report notifies the delegates, even when the value has not
            // changed.
            float oldValue = Value;
            Value = jsonData.GetDictionary()["Value"].GetFloat();
            _delegates.ForEach(serviceDelegate => serviceDelegate.DidUpdateValueData(this, oldValue, Value));
        }
    }
}
