/*
 * Reports the module's fixed identity: device type "PAGER", a constant id used by GET_INFO and
 * SET_CONFIG, and a descriptive name.
 */
namespace Lorrara.EVDERIX.Pager.LRSN
{
    public class ModuleID : Lib.IModuleID
    {

        public string getDeviceType()
        {
            return "PAGER";
        }

        public string getId()
        {
            return "{D7FE1FD9-922A-425B-5E05-3150BA8C0BA7D}";
        }

        public string getNome()
        {
            return "Biblioteca de comunicação com Pager de protocolo LRSN";
        }
    }
}
