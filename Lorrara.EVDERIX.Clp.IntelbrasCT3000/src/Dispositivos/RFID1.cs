/*
 * Reader whose door and flow come from CancelaRFID1 and FluxoRFID1. It drops any stale tag for
 * that pair, starts event listening, then waits for a fresh tag.
 */
using NetSDKCS;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "LEITOR_RFID")]
    public class RFID1 : RFIDImpl
    {
        public override EventInfo LerTag()
        {
            ModbusIP.RemoveLastTag(ModbusIP.config.CancelaRFID1, ConvertToAccessCtl(ModbusIP.config.FluxoRFID1));
            ModbusIP.InicializaLeitura();
            return ModbusIP.RecuperaLeituraTag(ModbusIP.config.CancelaRFID1, ConvertToAccessCtl(ModbusIP.config.FluxoRFID1));
        }
    }
}
