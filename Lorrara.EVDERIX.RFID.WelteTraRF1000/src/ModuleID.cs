/*
 * Returns fixed identification strings: a GUID id, a display name and the type RFID; the id also
 * keys the configuration saved by SET_CONFIG.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.WelteTraRF1000
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{2D651B3B-4AF0-46B4-9841-E1BED5B31646}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com RFID WelteTra - RF1000";
        }

        public string getDeviceType()
        {
            return "RFID";
        }
    }
}
