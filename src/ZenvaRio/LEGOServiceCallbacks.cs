/*
 * Receives hardware notifications from native code as JSON strings and routes each one to the
 * service object it concerns. Every handler parses the string, asks the LEGODeviceManager on the
 * same GameObject to find the service named in the parsed node, and passes the node to that
 * service's matching update method. Awake must have run before any notification arrives, because
 * every lookup goes through the manager reference it stores. A notification whose service cannot
 * be found, or is not of the type the handler expects, is dropped without any message.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace ZenvaRio
{
    public class LEGOServiceCallbacks : MonoBehaviour, ILEGOServiceNativeDelegate
    {
        void Awake()
        {
            // The manager must sit on the same GameObject as this component; when it is absent
            // only an error is logged and the reference stays null.
            _deviceManager = this.gameObject.GetComponent(typeof(LEGODeviceManager)) as LEGODeviceManager;

			if( _deviceManager == null)
			{
				Debug.LogError("Failed to obtain a reference to LEGODeviceManager from LEGOServiceCallbacks");
			}
        }

        /// <summary>
        /// Set once in Awake and read by every callback through FindLegoService.
        /// </summary>
        LEGODeviceManager _deviceManager = null;
	
        #region ILEGOServiceNativeDelegate implementation

        /// <summary>
        /// The three generic handlers use a direct cast rather than as, so the found service must
        /// be a LEGOService; a null lookup result passes through the cast unchanged and is skipped
        /// by the check below.
        /// </summary>
        public  void LEServiceUpdateServiceData( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);

            LEGOService service = (LEGOService)FindLegoService( node );

            if( service != null )
            {
                service.UpdateServiceData(node);
            }
        }

        public void LEServiceDidUpdateInputFormat( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);

            LEGOService service = (LEGOService)FindLegoService( node );

            if(service != null)
            {
                service.DidUpdateInputFormat(node);
            }

        }

        public void LEServiceDidUpdateValueData( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);

            LEGOService service = (LEGOService)FindLegoService( node );

            if(service != null)
            {
                service.DidUpdateValueData(node);
            }
        }

        /// <summary>
        /// With as, a service of another kind becomes null, so a colour update whose node resolves
        /// to a tilt sensor, for example, never reaches a tilt sensor method.
        /// </summary>
        public void LERGBLightDidUpdateColor( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);

            LEGORGBLight service = FindLegoService( node ) as LEGORGBLight;

            if(service != null)
            {
                service.DidUpdateColor(node);
            }
        }

        public void LERGBLightDidUpdateColorIndex( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);

            LEGORGBLight service = FindLegoService( node ) as LEGORGBLight;

            if(service != null)
            {
                service.DidUpdateColorIndex(node);
            }
        }

        public void LEMotionSensorDidUpdateCount( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);

            LEGOMotionSensor service = FindLegoService( node ) as LEGOMotionSensor;

            if(service != null)
            {
                service.DidUpdateCount(node);
            }
        }

        public void LEMotionSensorDidUpdateDistance( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);

            LEGOMotionSensor service = FindLegoService( node ) as LEGOMotionSensor;

            if(service != null)
            {
                service.DidUpdateDistance(node);
            }
        }

        public void LECurrentSensorDidUpdateMilliAmp( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);

            LEGOCurrentSensor service = FindLegoService( node ) as LEGOCurrentSensor;

            if(service != null)
            {
                service.DidUpdateMilliAmp(node);
            }
        }

        public void LETiltSensorDidUpdateDirection( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);

            LEGOTiltSensor service = FindLegoService( node ) as LEGOTiltSensor;

            if(service != null)
            {
                service.DidUpdateDirection(node);
            }
        }

        public void LETiltSensorDidUpdateCrash( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);
            
            LEGOTiltSensor service = FindLegoService( node ) as LEGOTiltSensor;
            
            if(service != null)
            {
                service.DidUpdateCrash(node);
            }
        }

        public void LETiltSensorDidUpdateAngle( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);
            
            LEGOTiltSensor service = FindLegoService( node ) as LEGOTiltSensor;
            
            if(service != null)
            {
                service.DidUpdateAngle(node);
            }
        }
        
        /// <summary>
        /// Reaches LEGOVoltageSensor.DidUpdateMilliVolts, which stores the new reading and then
        /// tells that sensor's delegates both the old and the new value.
        /// </summary>
        public void LEVoltageSensorDidUpdateMilliVolts( string jsonData )
        {
            JSONNode node = JSONSerializer.ParseJSON(jsonData);
            
            LEGOVoltageSensor service = FindLegoService( node ) as LEGOVoltageSensor;
            
            if(service != null)
            {
                service.DidUpdateMilliVolts(node);
            }
        }

        /// <summary>
        /// Every handler looks up services through this one method; the parsed node is passed
        /// whole, so the manager decides which of its fields identify the service.
        /// </summary>
        private ILEGOService FindLegoService( JSONNode jsonNode )
        {
            return _deviceManager.FindLegoService( jsonNode );
        }

        #endregion
	
    }
}
