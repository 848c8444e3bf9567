/*
 * Returns this module's fixed identity strings: the id, which SET_CONFIG also passes to
 * ConfigTools.SaveConfig, a display name, and the device type.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.MedidorAmostra.Serial {
    public class ModuleID : IModuleID {

        public string getId() {
            return "{2625B221-DEA9-4F43-A23E-EABB4D0DCBCB}";
        }

        public string getNome() {
            return "Biblioteca de Comunicação com Medidor de Umidade Seriais";
        }
        public string getDeviceType() {
            return "MEDIDOR_AMOSTRA";
        }
    }
}
