 /*
  * StartupClient obtains the bus device under ModbusNseIpnet.InstanceName when the module starts.
  * ActionSetConfig handles SET_CONFIG by applying the XML payload to the bus instance for
  * config_id and then saving that same payload.
  */
 using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.NSEIPnet
{
    public class StartupClient : IHRFStartup
    {
        public void init(IHRFDeviceController instanceController)
        {
           var d = new EVDERIXDeviceFactory<ModbusNseIpnet>();
            var modbus = d.getDevice(instanceController, ModbusNseIpnet.InstanceName, false);

        }


    }

    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var d = new EVDERIXDeviceFactory<ModbusNseIpnet>();
            var configId = XMLTools.extractStringParam(data, "config_id");

            var modbus = d.getDevice(instanceController, configId, true);
            // This runs before saving, so a payload that makes setConfig throw is never persisted.
            modbus.setConfig(data);
            ConfigTools.SaveConfig(new ModuleId().getId(), modbus.DeviceName, data);
            var result = new Dictionary<string, string>() { { "status", "OK" } };
            return XMLTools.createSuccessResponse(result);
        }
    }
}
