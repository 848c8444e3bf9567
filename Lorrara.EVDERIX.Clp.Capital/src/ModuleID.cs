/*
 * Returns the fixed identity of this module that GET_INFO reports and that SET_CONFIG uses,
 * through getId, as the key for saved configuration.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    public class ModuleID : IModuleID
    {

        #region Methods of IModuleID

        public string getId()
        {
            return "{8EF13751-E5C5-4128-96D8-F7EF0BAE5FFF}";
        }

        public string getNome()
        {
            return "Biblioteca para interface CLP da Capital";
        }

        public string getDeviceType()
        {
            return "CLP";
        }

        #endregion
    }
}
