/*
 * Reports the name of the device resolved from the request, with "1" or "0" according to whether
 * its serial port is currently open. SerialReader.Status defines that test as a port object
 * existing and being open.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca
{
    [EVDERIXAction(name = "GET_STATUS")]
    public class ActionGetStatus : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var parts = new Dictionary<string, string>();
            var reader = (SerialReader)new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, false);

            parts["device_id"] = reader.DeviceName;
            parts["status"] = reader.Status ? "1" : "0";
            return XMLTools.createSuccessResponse(parts);
        }
    }
}
