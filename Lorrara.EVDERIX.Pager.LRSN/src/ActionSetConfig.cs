using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Pager.LRSN
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string device_id = XMLTools.extractStringParam(data, "device_id");

            // A missing device_id or the value "LORRARA" skips both the device update and the
            // local save, yet the reply is still OK.
            if (!string.IsNullOrEmpty(device_id) && !device_id.Equals("LORRARA"))
            {
                var objFactory = new EVDERIXDeviceFactory<ModbusIP>();
                ModbusIP objDevice = objFactory.getDevice(instanceController, data, true);
                objDevice.setConfig(data);

                // Saved under this module's id and the device id, so each device keeps its own
                // stored settings.
                ConfigTools.SaveConfig(new ModuleID().getId(), device_id, data); //salva localmente

            }

            return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "status", "OK" } });
        }

    }
}
