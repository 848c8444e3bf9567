/*
 * Supplies fixed identity values. The id also keys the configuration saved by ActionSetConfig, and
 * GET_INFO reports all three values.
 */
namespace Lorrara.EVDERIX.Camera.DirectShow
{
    public class ModuleID : Lorrara.EVDERIX.Lib.IModuleID
    {
        public string getId()
        {
            return "{4C9540C5-4AE7-4FD4-9A47-DD67579D7F4B}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Direct Show .Net Library";
        }

        public string getDeviceType()
        {
            return "CAMERA";
        }
    }
}
