/*
 * Returns this module's fixed identity: a GUID-style id, which SET_CONFIG also uses as its save
 * key, a display name and the device type CAMERA.
 */
using Lorrara.EVDERIX.Lib;


namespace Lorrara.EVDERIX.Camera.Sony.SNC
{
    public class ModuleID:IModuleID
    {
        #region IModuleID Members

        public string getId()
        {
            return "{1ECB14BC-A18A-419B-90C3-866EF8A5AD92}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Câmera Sony SNC";
        }

        public string getDeviceType()
        {
            return "CAMERA";
        }

        #endregion
    }
}
