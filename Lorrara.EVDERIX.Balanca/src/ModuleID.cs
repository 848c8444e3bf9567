/*
 * Supplies the module's constant identity: an id string, a readable name and the device type
 * "BALANCA". GET_INFO reports it, and SET_CONFIG uses the id as the key for saved settings.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return @"{0ED00CA6-F674-4EA3-8042-9D0E59C1BF7F}";
        }

        public string getNome()
        {
            return @"Biblioteca de Comunicação com Balanças Seriais";
        }

        public string getDeviceType()
        {
            return "BALANCA";
        }
    }
}
