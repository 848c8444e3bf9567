/*
 * Reader whose door and flow come from CancelaRFID3 and FluxoRFID3. It drops any stale tag for
 * that pair, starts event listening, then waits for a fresh tag.
 */
using NetSDKCS;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "LEITOR_RFID")]
    public class RFID3 : RFIDImpl
    {
        public override EventInfo LerTag()
        {
            ModbusIP.RemoveLastTag(ModbusIP.config.CancelaRFID3, ConvertToAccessCtl(ModbusIP.config.FluxoRFID3));
            ModbusIP.InicializaLeitura();
            return ModbusIP.RecuperaLeituraTag(ModbusIP.config.CancelaRFID3, ConvertToAccessCtl(ModbusIP.config.FluxoRFID3));
        }
    }
}
