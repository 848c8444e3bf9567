/*
 * Fixed identity of this module: its id is reported by GET_INFO and keys the configuration
 * SET_CONFIG saves, alongside the name and device type CLP.
 */
using System;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6
{
    public class ModuleId : IModuleID
    {
        public String getId()
        {
            return "{883086F2-FDB7-4C92-B5A3-3AAC94866BFB}";
        }

        public String getNome()
        {
            return "Biblioteca para interface Toledo PcLink6";
        }

        public String getDeviceType()
        {
            return "CLP";
        }
    }
}
