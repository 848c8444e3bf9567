/*
 * Supplies the fixed identity that GET_INFO reports, whose id SET_CONFIG also uses as the key when
 * saving configuration.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.IntelbrasLPR
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{BB021EA8-85CC-D3D7-BE05-38FB4A8C049F4}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Câmera IntelbrasLPR";
        }

        public string getDeviceType()
        {
            return "CAMERA";
        }
    }
}
