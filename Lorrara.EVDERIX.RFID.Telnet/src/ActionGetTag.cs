/*
 * Handles GET_TAG. It gets the IpReader for the request, lets the reader connect and read one tag
 * into a dictionary, and returns that dictionary as a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Telnet
{
    [EVDERIXActionAttribute(name = "GET_TAG")]
    public class ActionGetTag : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data);
            var respData = new Dictionary<string, string>();
            device.GetTag(respData);
            return XMLTools.createSuccessResponse(respData);
        }
    }
}
