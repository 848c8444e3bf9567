/*
 * Supplies the module's fixed id, display name and device type. GET_INFO reports these values, and
 * SET_CONFIG uses the id as the save key.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca.Toledo8540
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{A34548D3-BAE6-4290-8535-3B4AB38FB48A}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Balança Toledo 8540";
        }

        public string getDeviceType()
        {
            return "BALANCA";
        }
    }
}
