/*
 * Returns constant identity strings. The id serves both GET_INFO and the config storage key in
 * SET_CONFIG, alongside a display name and the device type.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Cancela.IntelbrasLPR
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{BB153A48-89EA-1339-2E05-38FB4A8C0F47F}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Cancela via camera IntelbrasLPR";
        }

        public string getDeviceType()
        {
            return "CANCELA";

        }
    }
}
