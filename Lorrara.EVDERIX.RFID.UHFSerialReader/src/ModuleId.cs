/*
 * Supplies the fixed id, display name and device type that GET_INFO reports, and the id that
 * SET_CONFIG uses as the key for saved settings.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.UHFSerialReader
{
    public class ModuleId : IModuleID
    {
        public string getId()
        {
            return "{EDC33586-6C90-47F9-AFD2-107F229980FE}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com RFID UHF USB/Serial";
        }

        public string getDeviceType()
        {

            return "RFID";
        }

    }

}
