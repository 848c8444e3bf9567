/*
 * Creates or removes a QR code on a device. execute returns an error reply when device_id or
 * set_operation is missing. Otherwise it resolves the device and hands it the request fields
 * gathered by ExtractParameters, then returns the device's result dictionary as the success reply.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.QRCode.IntelbrasSS3540
{
    [EVDERIXActionAttribute(name = "SET_QRCODE")]
    public class ActionSetQrCode : IHRFAction
    {
        /// <summary>
        /// Cria ou remove um QrCode no dispositivo
        /// </summary>
        /// <param name="instanceController"></param>
        /// <param name="data"></param>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string device_id = XMLTools.extractStringParam(data, "device_id");
            // Checked first so that the set_operation error message can name the device.
            if (string.IsNullOrEmpty(device_id))
            {
                return XMLTools.createErrorResponse("Dispositivo não Informado");
            }

            string set_operation = XMLTools.extractStringParam(data, "set_operation");
            if (string.IsNullOrEmpty(set_operation))
            {
                return XMLTools.createErrorResponse("Tipo de operação (CREATE, DELETE) não informado para o dispositivo: " + device_id);
            }

            HttpWorker device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data,false);
            // The reply fields come directly from the dictionary that SetQrCode returns.
            IDictionary<string, string> retorno = device.SetQrCode(ExtractParameters(data));
            return XMLTools.createSuccessResponse(retorno, null);
        }

        /// <summary>
        /// Este método extrai os parâmetros específicos deste dispositivo
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private Dictionary<string, string> ExtractParameters(byte[] data)
        {
            // set_operation and device_id are read again here rather than passed in. execute has
            // already checked that both are non-empty.
            string set_operation = XMLTools.extractStringParam(data, "set_operation");
            string qtdeduration = XMLTools.extractStringParam(data, "qtdeduration");
            string validfrom = XMLTools.extractStringParam(data, "validfrom");
            string validto = XMLTools.extractStringParam(data, "validto");
            string key = XMLTools.extractStringParam(data, "key");
            bool syncronize = XMLTools.extractBooleanParam(data, "syncronize");
            string deviceId = XMLTools.extractStringParam(data, "device_id");


            var parameters = new Dictionary<string, string>();
            // Optional fields are added only when non-empty, so the device sees missing keys
            // rather than empty strings. For example, a DELETE request carrying only key produces
            // key, syncronize, set_operation and device_id.
            if (!string.IsNullOrEmpty(qtdeduration)) parameters.Add("qtdeduration", qtdeduration);
            if (!string.IsNullOrEmpty(validfrom)) parameters.Add("validfrom", validfrom);
            if (!string.IsNullOrEmpty(validto)) parameters.Add("validto", validto);
            if (!string.IsNullOrEmpty(key)) parameters.Add("key", key);
            // syncronize is always present, stored by Convert.ToString as "True" or "False".
            parameters.Add("syncronize", Convert.ToString(syncronize));
            parameters.Add("set_operation", set_operation);
            parameters.Add("device_id", deviceId);

            return parameters;
        }
    }
}
