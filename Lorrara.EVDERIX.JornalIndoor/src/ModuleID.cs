/*
 * Supplies the fixed identity of this module: a GUID-formatted id, a display name and the device
 * type JORNAL_INDOOR. GET_INFO reports these, and SET_CONFIG uses the id when saving.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.JornalIndoor
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{E37169B9-E08E-4849-95AC-FAB7EA44D4F5}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Jornal Indoor Serial";
        }
        public string getDeviceType()
        {
            return "JORNAL_INDOOR";
        }


    }
}
