/*
 * Handles SET_MENSAGEM by sending the request's mensagem text to the named reader over its serial
 * port. A request missing device_id or mensagem gets an error response that names what is missing.
 * Otherwise the reader writes the message and the response carries result OK. An exception from
 * the write reaches the caller.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.JornalIndoor
{

    [EVDERIXActionAttribute(name = "SET_MENSAGEM")]
    public class ActionSetMensagem : IHRFAction
    {

        /// <summary>
        /// Static, so a single value is shared by every instance of this action.
        /// </summary>
        public static DateTime DataTeste
        {
            get { return _dataTeste; }
            set { _dataTeste = value; }
        }

        public static int PesoTeste { get; set; }

        /// <summary>
        /// Set once, when the class is first used, to the time at that moment.
        /// </summary>
        private static DateTime _dataTeste = DateTime.Now;

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {

            String deviceName = XMLTools.extractStringParam(data, "device_id");
            String mensagem = XMLTools.extractStringParam(data, "mensagem");

            if (string.IsNullOrEmpty(deviceName))
            {
                return XMLTools.createErrorResponse("Dispositivo não Informado");
            }

            if (string.IsNullOrEmpty(mensagem))
            {
                return XMLTools.createErrorResponse("Mensagem não Informada para o dispositivo: " + deviceName);
            }

            EVDERIXDeviceFactory<SerialReader> factory = new EVDERIXDeviceFactory<SerialReader>();
            SerialReader device = factory.getDevice(instanceController, data, false);

            // PutLine opens the port if needed and closes it after writing, so the port is left
            // closed after a message.
            device.PutLine(mensagem);

            Dictionary<String, String> result = new Dictionary<String, String>();
            result["result"] = "OK";
            return Lorrara.EVDERIX.Lib.XMLTools.createSuccessResponse(result);
        }
    }
}
