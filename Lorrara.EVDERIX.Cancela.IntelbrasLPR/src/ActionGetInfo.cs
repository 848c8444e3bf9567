/*
 * Serves GET_INFO without touching any device and reports the module's fixed identity from
 * ModuleID as a success response.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Cancela.IntelbrasLPR
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<String, String> retorno = new Dictionary<String, String>();

            ModuleID mod = new ModuleID();

            // The reply's fields are id, nome and deviceType, and each value is a constant string
            // from ModuleID.
            retorno["id"] = mod.getId();
            retorno["nome"] = mod.getNome();
            retorno["deviceType"] = mod.getDeviceType();
            
            return XMLTools.createSuccessResponse(retorno);
        }
    }
}
