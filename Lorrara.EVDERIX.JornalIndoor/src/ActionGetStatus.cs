/*
 * Answers GET_STATUS by getting the serial reader for the request and reporting its name and
 * whether its port is open right now.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.JornalIndoor
{
    [EVDERIXActionAttribute(name = "GET_STATUS")]
    public class ActionGetStatus : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            EVDERIXDeviceFactory<SerialReader> factory = new EVDERIXDeviceFactory<SerialReader>();
            SerialReader device = factory.getDevice(instanceController, data, false);

            dic["device_id"] = device.DeviceName;
            // Status is true only while the reader holds an open port, so a reader closed by its
            // idle timer reports "0".
            dic["status"] = device.Status ? "1" : "0";

            return XMLTools.createSuccessResponse(dic);
        }


    }
}
