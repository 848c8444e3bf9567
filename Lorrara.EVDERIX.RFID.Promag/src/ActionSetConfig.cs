/*
 * Handles SET_CONFIG: the device is fetched with the factory's third argument set to true and
 * reconfigured from the request XML, which reconnects it. Only then is the same XML saved under
 * this module's id and the device name, so a failure in setConfig skips the save. Success returns
 * status OK.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Promag
{
    [EVDERIX.EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        #region EVDERIXCore

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            IpReader device = factory.getDevice(instanceController, data, true);
            device.setConfig(data);

            ModuleId moduleId = new ModuleId();
            ConfigTools.SaveConfig(moduleId.getId(), device.DeviceName, data);

            var dictionary = new Dictionary<String, String>() { { "status", "OK" } };
            return XMLTools.createSuccessResponse(dictionary);
        }

        #endregion
    }
}
