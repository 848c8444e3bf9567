/*
 * Supplies the module's fixed identity: a constant GUID string, a display name and the device type
 * CAMERA, which GET_INFO and SET_CONFIG read.
 */
using Lorrara.EVDERIX.Lib ;
namespace Lorrara.EVDERIX.Camera.Vlc
{
    public class ModuleID : IModuleID
    {

        #region IModuleID Members

        public string getId()
        {
            return "{6DDEDE9C-F311-4781-808F-C4ACEA05A257}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com VLC Media Player";
        }

        public string getDeviceType()
        {
            return "CAMERA";
        }

        #endregion
    }
}
