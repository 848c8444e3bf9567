/*
 * Reader whose door and flow come from CancelaRFID4 and FluxoRFID4. It drops any stale tag for
 * that pair, starts event listening, then waits for a fresh tag.
 */
using NetSDKCS;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "LEITOR_RFID")]
    public class RFID4 : RFIDImpl
    {
        public override EventInfo LerTag()
        {
            ModbusIP.RemoveLastTag(ModbusIP.config.CancelaRFID4, ConvertToAccessCtl(ModbusIP.config.FluxoRFID4));
            ModbusIP.InicializaLeitura();
            return ModbusIP.RecuperaLeituraTag(ModbusIP.config.CancelaRFID4, ConvertToAccessCtl(ModbusIP.config.FluxoRFID4));
        }
    }
}
