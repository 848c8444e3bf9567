/*
 * Handles GET_INFO without touching any device: the module's id, name and device type from
 * ModuleId go under the keys id, nome and deviceType and are returned as an XML success response.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Promag
{    
    [EVDERIX.EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        #region EVDERIXCore

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<String, String> dictionary = new Dictionary<string, string>();

            ModuleId moduleId = new ModuleId();
            dictionary["id"] = moduleId.getId();
            dictionary["nome"] = moduleId.getNome();
            dictionary["deviceType"] = moduleId.getDeviceType();

            return XMLTools.createSuccessResponse(dictionary);
        }

        #endregion
    }
}
