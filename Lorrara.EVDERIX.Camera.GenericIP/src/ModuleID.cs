/*
 * Supplies this module's fixed identity: an id string, a display name and the device type
 * "CAMERA". GET_INFO returns these, and SET_CONFIG uses the id as the key for saved settings.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.GenericIP
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{D6B41E92-DE7F-441D-AA64-0CEB7D845AD0}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação Gênerica com Câmeras IP";
        }

        public string getDeviceType()
        {
            return "CAMERA";
        }
    }
}
