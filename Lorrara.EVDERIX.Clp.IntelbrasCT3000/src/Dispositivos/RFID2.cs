/*
 * Reader whose door and flow come from CancelaRFID2 and FluxoRFID2. It drops any stale tag for
 * that pair, starts event listening, then waits for a fresh tag.
 */
using NetSDKCS;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "LEITOR_RFID")]
    public class RFID2 : RFIDImpl
    {
        public override EventInfo LerTag()
        {
            ModbusIP.RemoveLastTag(ModbusIP.config.CancelaRFID2, ConvertToAccessCtl(ModbusIP.config.FluxoRFID2));
            ModbusIP.InicializaLeitura();
            return ModbusIP.RecuperaLeituraTag(ModbusIP.config.CancelaRFID2, ConvertToAccessCtl(ModbusIP.config.FluxoRFID2));
        }
    }
}
