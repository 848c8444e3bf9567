/*
 * Returns this library's fixed identity: a constant id string, a descriptive name and the device
 * type "OCR". GET_INFO reports these values, and SET_CONFIG uses the id as its key.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.OCR.CalteLixLib
{
    public class ModuleId : IModuleID
    {
        public string getId()
        {
            return "{0F94215C-F8F5-4235-A058-EA582CC7FAC7}";
        }

        public string getNome()
        {
            return "Biblioteca para Interface com o OCR CalteLix";
        }

        public string getDeviceType()
        {
            return "OCR";
        }
    }
}
