/*
 * INICIAR_CAPTURA handler: it checks that a device id was sent, then starts the TCP capture on the
 * resolved IpReader.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.MedidorAmostra.Ip
{
    [EVDERIXActionAttribute(name = "INICIAR_CAPTURA")]
    public class ActionIniciarCaptura : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // The request is rejected before the factory is used, so an empty device_id never
            // reaches getDevice.
            if (XMLTools.extractStringParam(data, "device_id") == string.Empty)
                return XMLTools.createErrorResponse("Dispositivo não Informado");
            var response = new System.Collections.Generic.Dictionary<string, string>();
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            // Start makes up to four connect attempts. An exception from the connection propagates
            // out of this handler.
            factory.getDevice(instanceController, data).Start();
            response.Add("status", "OK");
            return XMLTools.createSuccessResponse(response);
        }
    }
}
