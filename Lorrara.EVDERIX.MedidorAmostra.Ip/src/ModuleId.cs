/*
 * Fixed identity of the TCP meter module, returned by GET_INFO. Its id is the key under which
 * SET_CONFIG stores configurations.
 */
namespace Lorrara.EVDERIX.MedidorAmostra.Ip
{
    public class ModuleId : Lorrara.EVDERIX.Lib.IModuleID
    {
        public string getId()
        {
            return "{6814360C-D80C-42E5-85D2-9D3D27BCD400}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com Medidor de Umidade TCP/IP";
        }

        public string getDeviceType()
        {
            return "MEDIDOR_AMOSTRA";
        }
    }
}
