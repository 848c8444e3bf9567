/*
 * Handles SET_TAG by passing a new dictionary to IpReader.SetTag. SetTag adds nothing, so the
 * dictionary given to the success response stays empty.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Telnet
{
    [EVDERIXActionAttribute(name = "SET_TAG")]
    public class ActionSetTag : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data);
            var respData = new Dictionary<string, string>();
            device.SetTag(respData);
            return XMLTools.createSuccessResponse(respData);
        }
    }
}
