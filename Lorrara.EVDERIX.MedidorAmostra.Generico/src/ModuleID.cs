/*
 * Returns this module's fixed identity. ActionSetConfig also passes getId as the key to
 * ConfigTools.SaveConfig when it persists a device's settings.
 */
using System.Xml.XPath;
using Lorrara.EVDERIX.Lib;
using Wmhelp.XPath2;

namespace Lorrara.EVDERIX.MedidorAmostra.Generico
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{C90EFD1D-B33E-4B0E-BB74-0C61D64AC41F}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Medidor de Amostra Genérico";
        }

        public string getDeviceType()
        {
            return "MEDIDOR_AMOSTRA";
        }
    }
}
