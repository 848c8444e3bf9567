/*
 * Handles SET_STATUS by passing the request to the named reader. The reader's status parameter
 * decides whether the port is opened with its idle-close timer or closed.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.JornalIndoor
{
    [EVDERIXActionAttribute(name = "SET_STATUS")]
    public class ActionSetStatus : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string deviceName = XMLTools.extractStringParam(data, "device_id");

            // The id "LORRARA" and an empty id skip the device entirely, yet the response is
            // still OK.
            if (!string.IsNullOrEmpty(deviceName) && !deviceName.Equals("LORRARA"))
            {
                EVDERIXDeviceFactory<SerialReader> factory = new EVDERIXDeviceFactory<SerialReader>();
                SerialReader device = factory.getDevice(instanceController, data, false);

                // SetStatus reads the status parameter from the same request bytes.
                device.SetStatus(data);
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["status"] = "OK";

            return XMLTools.createSuccessResponse(dic);
        }


    }
}
