 /*
  * Handles GET_CONFIG by looking up the bus instance for the given config_id and returning its
  * getConfig bytes, which are already a complete success response.
  */
 using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.NSEIPnet
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var d = new EVDERIXDeviceFactory<ModbusNseIpnet>();
            var configId = XMLTools.extractStringParam(data, "config_id");

            var modbus = d.getDevice(instanceController, configId, false);
            return modbus.getConfig();
        }
    }
}
