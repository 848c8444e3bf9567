/*
 * Acknowledges an event notification from the turnstile. When both body and device_id are present,
 * it finds the already-registered device and passes the body on for an access-control check;
 * otherwise it only replies.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.QRCode.IntelbrasSS3540
{
    [EVDERIXActionAttribute(name = "EVENTO")]
    public class ActionEvento : IHRFAction
    {
        /// <summary>
        /// Executa o pedido de um evento do dispositivo.
        /// </summary>
        /// <param name="instanceController"></param>
        /// <param name="data"></param>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string body = XMLTools.extractStringParam(data, "body");
            string deviceId = XMLTools.extractStringParam(data, "device_id");

            // Notificação de evento real da catraca.
            if (!string.IsNullOrEmpty(body) && !string.IsNullOrEmpty(deviceId))
            {
                // The device is looked up by id alone. A null result means the id is unknown and
                // becomes an exception instead of a reply.
                var device = new EVDERIXDeviceFactory<HttpWorker>().getExistingDevice(instanceController, deviceId);
                if (device == null) 
                {
                    throw new Exception(string.Format("Dispositivo \"{0}\" não encontrado", deviceId));
                }

                device.CheckAccessControlEvent(body);
            }

            // Also reached when either parameter is missing, so an incomplete notification still
            // gets status OK.
            return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "status", "OK" } }, null);
        }
    }
}
