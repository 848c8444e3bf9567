/*
 * Returns this module's fixed identity: a constant id, a display name and the device type
 * BALANCA_REMOTA, used by GET_INFO and SET_CONFIG.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca.Toledo8540Remota
{
    public class ModuleId : IModuleID
    {
        public string getId()
        {
            return "{0957334A-B4D2-45B6-AF01-49509FD02750}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Balança Toledo 8540 Remota";
        }

        public string getDeviceType()
        {
            return "BALANCA_REMOTA";
        }
    }
}
