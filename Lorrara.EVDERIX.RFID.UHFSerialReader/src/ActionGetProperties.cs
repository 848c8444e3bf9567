/*
 * Handles GET_PROPERTIES by building the device, letting it fill a fresh map with its property
 * names and default values, and returning that map as a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.UHFSerialReader
{
    [EVDERIXActionAttribute(name = "GET_PROPERTIES")]
    public class ActionGetProperties : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);

            IDictionary<string, string> parameters = new Dictionary<string, string>();

            // The device clears the map before adding entries, so the response holds only what it
            // adds.
            device.GetPropriedades(parameters);

            return XMLTools.createSuccessResponse(parameters); 
        }
    }
}
