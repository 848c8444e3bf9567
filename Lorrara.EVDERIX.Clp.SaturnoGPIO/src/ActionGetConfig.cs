using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO
{
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        /// <summary>
        /// Returns the current connection settings of the CLP instance identified by config_id.
        /// </summary>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // Obtem o controlador do dispositivo CLP conectado
            EVDERIXDeviceFactory<ModbusSaturnoGPIO> clpConnected = new EVDERIXDeviceFactory<ModbusSaturnoGPIO>();

            // Identifica a instancia do dispositivo CLP
            string config_id = XMLTools.extractStringParam(data, "config_id");

            // Obtem o dispositivo CLP
            ModbusSaturnoGPIO clp = clpConnected.getDevice(instanceController, config_id, false);

            // Reflects in-memory values, which stay at the Config defaults until setConfig has
            // loaded data.
            return clp.getConfig();
        }
    }
}
