/*
 * Handles SET_CONFIG. It resolves the reader for device_id and applies the request's parameters to
 * it in memory. It then persists the raw request bytes with ConfigTools, keyed by this module's id
 * and the device id, and replies OK.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.MedidorAmostra.Generico
{
    /// <summary>
    /// Ação padrão que faz a definição das configurações
    /// </summary>
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            String id = XMLTools.extractStringParam(data, "device_id");
            var reader = new EVDERIXDeviceFactory<GenericReader>().getDevice(instanceController, data, true);
            // Applying before saving means that an exception in setConfig leaves nothing
            // persisted.
            reader.setConfig(data);
            ConfigTools.SaveConfig(new ModuleID().getId(), id, data);

            Dictionary<String, String> resp = new Dictionary<string, string>();
            resp["status"] = "OK";

            return XMLTools.createSuccessResponse(resp);
        }
    }
}
