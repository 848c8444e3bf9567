/*
 * PARAR_CAPTURA handler: it checks that a device id was sent, then closes the TCP connection of
 * the resolved IpReader.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.MedidorAmostra.Ip
{
    [EVDERIXActionAttribute(name = "PARAR_CAPTURA")]
    public class ActionPararCaptura : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            if (XMLTools.extractStringParam(data, "device_id") == string.Empty)
                return XMLTools.createErrorResponse("Dispositivo não Informado");
            var response = new System.Collections.Generic.Dictionary<string, string>();
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            // Once Close sets the client to null, Status turns false and the receive loop stops at
            // its next check.
            factory.getDevice(instanceController, data).Close();
            response.Add("status", "OK");
            return XMLTools.createSuccessResponse(response);
        }
    }
}
