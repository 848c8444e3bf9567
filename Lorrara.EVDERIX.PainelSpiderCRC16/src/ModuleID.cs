/*
 * Supplies the module's fixed identity: a constant id and display name, which GET_INFO and
 * SET_CONFIG read, and a device type string.
 */
using System;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.PainelSpiderCRC16
{
    public class ModuleID : IModuleID
    {
        public String getId()
        {
            return "{B4565597-7679-F3A1-9E05-38FB4A8C084E4}";
        }
        public String getNome()
        {
            return "Biblioteca de Comunicação com Display Spider Protocolo CRC16";
        }
        public String getDeviceType()
        {
            return "JORNAL_INDOOR";
        }
    }
}
