/*
 * Fixed module identity. ActionGetInfo reports these strings, and ActionSetConfig uses getId as
 * the key under which configurations are saved.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    public class ModuleID : IModuleID
    {
        public string getDeviceType()
        {
            return "CLP";
        }

        public string getId()
        {
            return "{04D9AEEE-EFA1-951C-6E06-38FB4A8C04616}";
        }

        public string getNome()
        {
            return "Biblioteca para interface CLP da Intelbras CT 3000 2PB/4PB";
        }
    }
}
