/*
 * Answers GET_INFO without touching any device by copying the fixed id, name and device type from
 * ModuleId into a map and wrapping it as a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.UHFSerialReader
{
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var parameters = new Dictionary<string, string>();
            var moduleId = new ModuleId();

            // The values are constants, so every call returns the same payload.
            parameters["id"] = moduleId.getId();
            parameters["nome"] = moduleId.getNome();
            parameters["deviceType"] = moduleId.getDeviceType();

            return XMLTools.createSuccessResponse(parameters);
        }

    }

}
