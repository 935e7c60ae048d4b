/*
 * A tilt sensor: its direction, angle and crash counts as the hub reports them. The direction's
 * numbers are the values the sensor reports in its direction mode, the codes the programs compare.
 */
using System.Collections.Generic;

namespace ZenvaRio
{
    public class LEGOTiltSensor : LEGOService
    {
        /// <summary>
        /// Direction is cast straight from the reported integer, so a code with no member, such as
        /// 4, still becomes a Direction value, just without a name.
        /// </summary>
        public enum LETiltSensorDirection
        {
            LETiltSensorDirectionNeutral = 0,
            LETiltSensorDirectionBackward = 3,
            LETiltSensorDirectionRight = 5,
            LETiltSensorDirectionLeft = 7,
            LETiltSensorDirectionForward = 9,
            LETiltSensorDirectionUnknown = 10
        }

        public class LEGOTiltSensorAngle
        {
            public float X { get; set; }
            public float Y { get; set; }
        }

        public class LEGOTiltSensorCrash
        {
            public int X { get; set; }
            public int Y { get; set; }
            public int Z { get; set; }
        }

        public LEGOTiltSensor(JSONNode jsonData, ILEGODevice legoDevice) : base(jsonData, legoDevice)
        {
            // Starts at Unknown rather than the enum's default of 0, Neutral, so a first report of
            // neutral still shows a change from old to new.
            Direction = LETiltSensorDirection.LETiltSensorDirectionUnknown;
        }

        public LETiltSensorDirection Direction { get; private set; }

        /// <summary>
        /// Angle and Crash stay null until their first report, so the first callback for each
        /// passes null as the old value.
        /// </summary>
        public LEGOTiltSensorAngle Angle { get; private set; }

        public LEGOTiltSensorCrash Crash { get; private set; }

        /// <summary>
        /// Differs from the base default only in mode, 1 instead of 0.
        /// </summary>
        public override LEGOInputFormat DefaultInputFormat { get { return new LEGOInputFormat(1, 1, true); } }

        internal void DidUpdateDirection(JSONNode jsonData)
        {
            var oldDirection = Direction;
            Direction = (LETiltSensorDirection)jsonData.GetDictionary()["Direction"].GetInt();
            _delegates.OfType<ILEGOTiltSensorDelegate>().ForEach(tiltDelegate => tiltDelegate.DidUpdateDirection(this, oldDirection, Direction));
        }

        internal void DidUpdateAngle(JSONNode jsonData)
        {
            var oldAngle = Angle;
            var angle = jsonData.GetDictionary()["Angle"].GetVector2();
            // A new object is made on each report rather than changing the old one, so the old
            // angle handed to delegates keeps its previous values.
            Angle = new LEGOTiltSensorAngle { X = angle.x, Y = angle.y };
            _delegates.OfType<ILEGOTiltSensorDelegate>().ForEach(tiltDelegate => tiltDelegate.DidUpdateAngle(this, oldAngle, Angle));
        }

        internal void DidUpdateCrash(JSONNode jsonData)
        {
            var oldCrash = Crash;
            // The crash counts are nested as X, Y and Z under a "Crash" key, while the angle
            // arrives as one vector read with GetVector2.
            Dictionary<string, JSONNode> crash = jsonData.GetDictionary()["Crash"].GetDictionary();
            Crash = new LEGOTiltSensorCrash { X = crash["X"].GetInt(), Y = crash["Y"].GetInt(), Z = crash["Z"].GetInt() };
            _delegates.OfType<ILEGOTiltSensorDelegate>().ForEach(tiltDelegate => tiltDelegate.DidUpdateCrash(this, oldCrash, Crash));
        }
    }
}
