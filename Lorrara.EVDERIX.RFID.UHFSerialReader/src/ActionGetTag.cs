/*
 * Handles GET_TAG by having the device open its serial port if needed, read the tags in range, and
 * add the last one under placa_cavalo before the map is returned.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.UHFSerialReader
{
    [EVDERIXActionAttribute(name = "GET_TAG")]
    public class ActionGetTag : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);

            IDictionary<string, string> parameters = new Dictionary<string, string>();

            // A failed port open throws here, and nothing in this method catches it.
            device.GetTag(parameters);

            return XMLTools.createSuccessResponse(parameters);
        }
    }
}
