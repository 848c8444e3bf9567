/*
 * Fixed identity of this library: the id keys configs saved by ActionSetConfig, and ActionGetInfo
 * returns the id and the name.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Saturno
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{D9BB877A-AE17-74A7-2E05-38FB4A8C0F5F6}";
        }

        public string getNome()
        {
            return "Biblioteca para interface CLP da Saturno";
        }

        public string getDeviceType()
        {
            return "CLP";
        }
    }
}
