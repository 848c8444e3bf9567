/*
 * Supplies the fixed id, name and device type that ActionGetInfo reports. ActionSetConfig uses the
 * id as the module key when it saves configuration.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO
{
    public class ModuleId : IModuleID
    {
        public string getId()
        {
            return "{92A9A448-64A6-4586-BF07-757C496A3F53}";
        }

        public string getNome()
        {
            return "Biblioteca para interface CLP da Saturno - GPIO";
        }

        public string getDeviceType()
        {
            return "CLP";
        }
    }
}
