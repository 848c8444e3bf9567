/*
 * Identifies this module with fixed id, name and device type strings, which GET_INFO returns and
 * SET_CONFIG passes to ConfigTools.SaveConfig.
 */
namespace Lorrara.EVDERIX.PainelAlmitec.SecDSDT
{
    using Lorrara.EVDERIX.Lib;

    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{E5BD1DA8-871A-F492-FE05-38FB4A8C0726B}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Display Almitec Sec-DSDT";
        }

        public string getDeviceType()
        {
            return "JORNAL_INDOOR";
        }
    }
}
