/*
 * Identifies this module to the host library by a fixed id, a display name and the device type
 * CLP.
 */
namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public class ModuleID : Lorrara.EVDERIX.Lib.IModuleID
    {
        public string getId()
        {
            return "{B467180B-B0F4-714E-DE05-38FB4A8C014A9}";
        }

        public string getNome()
        {
            return "Biblioteca para interface CLP da Intelbras Remote";
        }

        public string getDeviceType()
        {
            return "CLP";
        }
    } //ModuleID
}
