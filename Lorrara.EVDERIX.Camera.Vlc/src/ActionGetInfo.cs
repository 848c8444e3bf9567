/*
 * Handles GET_INFO without opening any device: it copies the fixed id, name and device type from
 * ModuleID into a dictionary and returns them as a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.Vlc
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {

        #region IHRFAction Members

        public byte[] execute(IHRFDeviceController instanceController,byte[] data)
        {
            Dictionary<string, string> resposta = new Dictionary<string, string>();

            ModuleID info = new ModuleID();

            resposta["id"] = info.getId();
            resposta["nome"] = info.getNome();
            resposta["deviceType"] = info.getDeviceType();

            return XMLTools.createSuccessResponse(resposta);
        }

        #endregion
    }
}
