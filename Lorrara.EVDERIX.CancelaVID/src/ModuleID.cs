/*
 * Supplies the fixed identity strings reported by GET_INFO.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.CancelaVID
{
    public class ModuleID : IModuleID
    {
        #region Implementação de IModuleID

        public string getId()
        {
            // ActionSetConfig saves configuration under this id, so changing it changes where
            // settings are stored.
            return "{CF9B17A3-9571-473B-A9B7-BFEDFA98F969}"; // Modifique COM "Uuid No Projeto" para gerar novo GUID
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Cancela via controlador VID8";
        }

        public string getDeviceType()
        {
            return "CANCELA";
        }

        #endregion
    }
}
