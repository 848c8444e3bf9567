/*
 * Supplies the fixed identity of this module: its id string, its display name and the device type
 * it reports.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.OCR.IntelbrasLPR
{
    public class ModuleId : IModuleID
    {
        public string getId()
        {
            return "{BAEB5EEE-E695-2510-1E05-38FB4A8C08363}";
        }
        public string getNome()
        {
            return "Biblioteca para Interface com Câmera OCR IntelbrasLPR";
        }
        public string getDeviceType()
        {
            return "OCR";
        }
    }
}
