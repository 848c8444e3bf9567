/*
 * Returns fixed identification strings for this module, which GET_INFO reports and SET_CONFIG uses
 * as the key for saved settings.
 */
namespace Lorrara.EVDERIX.RFID.Promag
{
    public class ModuleId : EVDERIX.Lib.IModuleID
    {
        public string getId()
        {
            return "{83E3E0AD-3506-4ABC-9A8C-365A561FEB9D}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com RFID Promag GP60A";
        }

        public string getDeviceType()
        {
            return "RFID";
        }
    }
}
