/*
 * Handles GET_CONFIG. It resolves the device reader for the request through the generic factory
 * and returns that reader's serialized configuration as the response bytes.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.MedidorAmostra.Generico
{
    /// <summary>
    /// Ação padrão que obtém as configurações
    /// </summary>
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<String, String> values = new Dictionary<String, String>();
            var reader = new EVDERIXDeviceFactory<GenericReader>().getDevice(instanceController, data);

            return reader.getConfig();
        }
    }
}
