/*
 * Returns fixed identity strings: GET_INFO reports all three, and SET_CONFIG passes getId as the
 * first argument of ConfigTools.SaveConfig.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.PainelSaturno
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{D9BB2A9F-FEBA-D484-CE05-38FB4A8C0353C}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Display Saturno";
        }

        public string getDeviceType()
        {
            return "JORNAL_INDOOR";
        }
    }
}
