using UnityEngine;
using Newtonsoft.Json.Linq;

namespace ZenvaRio
{
    /// <summary>
    ///  Extended interface that has methods not intended to be exposed to other public
    /// </summary>
    internal interface ILEGOServiceExtended : ILEGOService
    {
        /// <summary>
        ///  Updates the normalized input format of the LEGO Device service
        /// </summary>
        void UpdateInputFormat( LEGOInputFormat inputFormat);

		/// <summary>
		/// Tells the ILEGOSerive that the input format was updated and sends the input format JSON data to the LEGO Service
		/// </summary>
		/// <param name="jsonData"></param>
	    void DidUpdateInputFormat(JSONNode jsonData);

        /// <summary>
        ///  Updates the service data with provisional data (May not be normalized)
        /// </summary>
        void UpdateServiceData(JSONNode jsonData);


        /// <summary>
        ///  Tells the ILEGOService that the service data was updated
        /// </summary>
        void DidUpdateValueData(JSONNode jsonData);
    }
}
