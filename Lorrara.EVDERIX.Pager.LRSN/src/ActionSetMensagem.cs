/*
 * Handles SET_VIBRATION: it requires both device_id and pager_id, has the request's device send a
 * page to that pager, and answers with result OK once the server reports success.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using System;


namespace Lorrara.EVDERIX.Pager.LRSN
{
    [EVDERIXAction(name = "SET_VIBRATION")]
    public class ActionSetMensagem : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string device = XMLTools.extractStringParam(data, "device_id");
            string pagerId = XMLTools.extractStringParam(data, "pager_id");

            if (String.IsNullOrEmpty(device))
            {
                return XMLTools.createErrorResponse("Dispositivo não Informado");
            }
            if (String.IsNullOrEmpty(pagerId))
            {
                return XMLTools.createErrorResponse("Identificador do Pager não Informado para o dispositivo: " + device);
            }

            var ret = new Dictionary<string, string>();

            var objFactory = new EVDERIXDeviceFactory<ModbusIP>();
            ModbusIP objDevice = objFactory.getDevice(instanceController, data, false);
            // Blocks until the server reports a final status for the page; a failed page throws,
            // and nothing here catches it, so no OK reply is built.
            objDevice.EnviaComandoPager(pagerId);

            ret["result"] = "OK";

            return XMLTools.createSuccessResponse(ret);
        }
    }
}
