/*
 * Handles GET_STATUS by resolving the reader and replying with its device name and a flag. The
 * flag is "1" when the reader's configuration holds a non-null path and "0" otherwise, as decided
 * by GenericReader.Status.
 */
using System;
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.MedidorAmostra.Generico
{
    /// <summary>
    /// Ação padrão que obtém o status de configuração do driver
    /// </summary>
    [EVDERIXActionAttribute(name = "GET_STATUS")]
    public class ActionGetStatus : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<String, String> values = new Dictionary<String, String>();
            GenericReader reader = new EVDERIXDeviceFactory<GenericReader>().getDevice(instanceController, data);
            values["device_id"] = reader.DeviceName;
            values["status"] = (reader.Status ? "1" : "0");

            return XMLTools.createSuccessResponse(values);
        }
    }
}
