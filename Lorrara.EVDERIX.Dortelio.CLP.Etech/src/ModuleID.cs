/*
 * Supplies this module's constant identity: a fixed GUID string, a display name and the device
 * type. GET_INFO and SET_CONFIG use it.
 */
namespace Lorrara.EVDERIX.Dortelio.CLP.Etech
{
    using Lorrara.EVDERIX.Lib;

    public class ModuleID : IModuleID
    {

        public string getId()
        {
            return "{E5292438-55CC-47B6-B87D-8B57CBE17A60}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com RFID Etech - Dortelio";
        }

        public string getDeviceType()
        {
            return "RFID";
        }
    }
}
