/*
 * Returns this library's fixed identity: a GUID string, a display name and the device type "RFID".
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.QRCode.IntelbrasSS3540
{
    public class ModuleID : IModuleID
    {
        public string getId()
        {
            return "{51A4B974-A2D8-43AC-8003-92972D1D9A4E}";
        }

        public string getNome()
        {
            return "Biblioteca de Comunicação com leitor de QR Code Intelbras SS 3540";
        }

        public string getDeviceType()
        {
            return "RFID";
        }
    }
}
