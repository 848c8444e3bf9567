/*
 * Returns the usage dates of one QR code key on a device. Only when device_id, key and start are
 * all present is start turned into a DateTime and the device's usage list attached to the reply.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.QRCode.IntelbrasSS3540
{
    [EVDERIXActionAttribute(name = "GET_QRCODE_DATES")]
    public class ActionGetQrCodeDates : IHRFAction
    {
        /// <summary>
        /// Retorna as datas de uso de um QrCode
        /// </summary>
        /// <param name="instanceController"></param>
        /// <param name="data"></param>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // Starts empty, so a request missing any of the three parameters still returns status
            // OK with no entries.
            List<ParmsAux> parmsResult = new List<ParmsAux>();
            string device_id = XMLTools.extractStringParam(data, "device_id");
            string key = XMLTools.extractStringParam(data, "key");
            string start = XMLTools.extractStringParam(data, "start");

            if (!string.IsNullOrEmpty(device_id) &&
                !string.IsNullOrEmpty(key) &&
                !string.IsNullOrEmpty(start))
            {
                // start must be a whole number of milliseconds. Convert.ToInt64 throws on
                // non-numeric text such as "abc" and on values outside the long range.
                DateTime dt = HttpWorker.GetDateTimeFromMiliseconds(Convert.ToInt64(start));

                HttpWorker device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);
                parmsResult = device.GetQRCodeDateUsages(key, dt);
            }
            return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "status", "OK" } }, parmsResult);
        }
    }
}
