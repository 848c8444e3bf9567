/*
 * Supplies the identity strings that GET_INFO returns. getId is also the module key under which
 * SET_CONFIG saves configuration, so saved settings are tied to that value.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2
{
    public class ModuleID : IModuleID
    {
        public string getDeviceType()
        {
            return "CLP";
        }

        public string getId()
        {
            //idnao pode mudar!!!
            return "{3DA31F52-AE23-46D7-9D82-6DDEB22F818E}";
        }

        public string getNome()
        {
            return "Biblioteca para interface CLP da Digitaq Webserver 2";
        }

       
    }
}
