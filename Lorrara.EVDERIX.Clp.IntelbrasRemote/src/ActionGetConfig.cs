/*
 * Handles GET_CONFIG. It resolves the instance named by config_id with the flag false, as EXECUTE
 * does, and returns that instance's getConfig bytes directly instead of wrapping them in a success
 * response.
 */
using System;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusIPIntelbrasRemote> factory = new EVDERIXDeviceFactory<ModbusIPIntelbrasRemote>();
            String instanceName = XMLTools.extractStringParam(data, "config_id");
            ModbusIPIntelbrasRemote componenteModbusIP = factory.getDevice(instanceController, instanceName, false);

            return componenteModbusIP.getConfig();
        }
    }
}
