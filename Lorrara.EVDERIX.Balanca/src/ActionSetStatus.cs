/*
 * Opens or closes the serial port of the named device according to the request's "status" field,
 * through SerialReader.SetStatus. The "LORRARA" simulation and requests without a device name are
 * ignored, and the reply is status OK whatever happens to the port.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca
{
    [EVDERIXAction(name = "SET_STATUS")]
    public class ActionSetStatus : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var nomeDevice = XMLTools.extractStringParam(data, "device_id");

            if (!string.IsNullOrEmpty(nomeDevice) && !nomeDevice.Equals("LORRARA"))
            {
                var reader = (SerialReader)new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, false);
                reader.SetStatus(data);
            }
            var retorno = new Dictionary<string, string>();
            retorno["status"] = "OK";

            return XMLTools.createSuccessResponse(retorno);
        }
    }
}
