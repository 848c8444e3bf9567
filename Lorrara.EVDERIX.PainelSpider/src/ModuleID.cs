/*
 * Supplies this module's fixed identity: an id string, a display name and the device type
 * "JORNAL_INDOOR". SetConfig uses the id as the storage key.
 */
using Lorrara.EVDERIX.Lib;
using System;

namespace Lorrara.EVDERIX.PainelSpider
{
    public class ModuleID : IModuleID
    {
        public String getId()
        {
            return "{AA7A6D32-C983-4859-87C8-9A76414573AD}";
        }

        public String getNome()
        {
            return "Biblioteca de Comunicação com Display Spider";
        }

        public String getDeviceType()
        {
            return "JORNAL_INDOOR";
        }
    }
}
