/*
 * Answers GET_PROPERTIES by resolving the IpReader for the request and returning the keys it fills
 * in (leitura, timeout and reset) as a success response.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.RFID.ToledoPcLink7
{
    [EVDERIXAction(name = "GET_PROPERTIES")]
    public class ActionGetProperties : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            IpReader device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data);
            IDictionary<string, string> parametros = new Dictionary<string, string>();
            device.GetPropriedades(parametros);
            return XMLTools.createSuccessResponse(parametros, null);
        }
    }
}
