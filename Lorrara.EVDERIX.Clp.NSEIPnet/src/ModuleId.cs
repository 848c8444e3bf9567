/*
 * Identifies this module to the host with a fixed id, display name and device type "CLP"; the id
 * also keys the configuration that ActionSetConfig saves.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.NSEIPnet
{
    public class ModuleId : IModuleID
    {
        public string getId()
        {
            return "{C37B65CE-7BC6-45EF-8859-A1431525FB1F}";
        }

        public string getNome()
        {
            return "Biblioteca para interface NSE IPnet 22 e 44";
        }

        public string getDeviceType()
        {
            return "CLP";
        }
    }
}
