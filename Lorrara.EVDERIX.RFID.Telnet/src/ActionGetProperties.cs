/*
 * Handles GET_PROPERTIES by getting the IpReader for the request and returning the property list
 * that the reader fills in.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Telnet
{
    [EVDERIXActionAttribute(name = "GET_PROPERTIES")]
    public class ActionGetProperties : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data);
            var respData = new Dictionary<string, string>();
            // GetPropriedades clears the dictionary, then adds the leitura, timeout and reset
            // entries.
            device.GetPropriedades(respData);
            return XMLTools.createSuccessResponse(respData);
        }
    }
}
