/*
 * Handles SET_CONFIG: the factory is called with true as its third argument, unlike the other
 * actions, then the raw request is applied to the device, saved through ConfigTools under this
 * module's id and the device name, and answered with status OK.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.RFID.WelteTraRF1000
{
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var welteTraModule = new EVDERIXDeviceFactory<HttpWorker>()
              .getDevice(instanceController, data, true);

            welteTraModule.setConfig(data);
            ConfigTools.SaveConfig(new ModuleID().getId(), welteTraModule.DeviceName, data);

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["status"] = "OK";

            return XMLTools.createSuccessResponse(parameters);
        }
    }
}
