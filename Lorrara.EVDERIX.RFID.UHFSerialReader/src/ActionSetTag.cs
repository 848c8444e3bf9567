/*
 * Handles SET_TAG by building the device, letting its SetTag fill a fresh map, and returning that
 * map as a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.UHFSerialReader
{
    [EVDERIXActionAttribute(name = "SET_TAG")]
    public class ActionSetTag : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);

            IDictionary<string, string> parameters = new Dictionary<string, string>();

            device.SetTag(parameters);

            return XMLTools.createSuccessResponse(parameters);
        }
    }
}
