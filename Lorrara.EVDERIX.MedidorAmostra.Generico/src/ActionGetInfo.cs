/*
 * Handles GET_INFO by replying with the module's fixed id, name and device type from ModuleID. It
 * resolves no device reader, so the reply does not depend on any device's configuration.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.MedidorAmostra.Generico
{
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<String, String> values = new Dictionary<String, String>();

            ModuleID id = new ModuleID();
            values["id"] = id.getId();
            values["nome"] = id.getNome();
            values["deviceType"] = id.getDeviceType();

            return XMLTools.createSuccessResponse(values);
        }
    }
}
