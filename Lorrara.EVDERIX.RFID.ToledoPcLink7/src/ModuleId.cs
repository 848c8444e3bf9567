/*
 * Supplies fixed identity values for this module: an id string, a display name and the device type
 * RFID. GET_INFO and SET_CONFIG use them.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.ToledoPcLink7
{
    public class ModuleId : IModuleID
    {
        public string getId()
        {
            return "{6045A514-962B-44C7-9864-FFFE8B714A80}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com RFID Toledo via PcLink 7";
        }

        public string getDeviceType()
        {
            return "RFID";
        }
    }
}
