/*
 * Handles GET_INFO without touching any device or reading the request data. It takes id and nome
 * from a new ModuleID and returns them under the keys "id" and "nome" in a success response.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<String, String> resposta = new Dictionary<string, string>();
            ModuleID moduleId = new ModuleID();
            resposta["id"] = moduleId.getId();
            resposta["nome"] = moduleId.getNome();
            return XMLTools.createSuccessResponse(resposta);
        }
    }
}
