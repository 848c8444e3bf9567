/*
 * Returns fixed identity strings; getId also keys the settings saved by SET_CONFIG, and GET_INFO
 * reports all three.
 */
namespace Lorrara.EVDERIX.PainelSpiderCapital
{
    using Lib;

    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{7BACBCC1-D9AD-4101-BCF6-4D729DDDB55F}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Display Spider Capital";
        }

        public string getDeviceType()
        {
            return "JORNAL_INDOOR";
        }
    }
}
