/*
 * Identifies the module to the host with a fixed id, a descriptive name and the device type CLP.
 * The id is also the key under which SET_CONFIG saves configuration.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{AF965B19-9F00-2665-4E05-38FB4A8C0754E}";
        }

        public string getNome()
        {
            return "Biblioteca para interface CLP da Comm5 na Dorlevo";
        }

        public string getDeviceType()
        {
            return "CLP";
        }
    }
}
