/*
 * Shared presence-sensor logic. GetStatus reads one input, taken from Config when set and
 * otherwise from GetPosicao. It reports PRESENTE when the input is on and AUSENTE when off, and
 * statusSensor exposes this as a command.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    public abstract class Comm5Sensor : Comm5
    {
        public abstract int GetPosicao();

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> statusSensor()
        {
            try
            {
                // GetStatusResult and then GetStatus connect again while this link is open. Each
                // of those BusConnect calls waits out its roughly 5 s loop before reusing the
                // link, unless the link drops meanwhile.
                ModbusIp.BusConnect();
                return GetStatusResult();

            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        public override string GetStatus()
        {
            try
            {
                ModbusIp.BusConnect();

                var posicao = GetPosicaoParametro(TipoPosicao.SENSOR);

                if (ModbusIp.LeituraEntrada(posicao > -1 ? posicao : GetPosicao()))
                {
                    return StatusSensor.PRESENTE.ToString();
                }
                return StatusSensor.AUSENTE.ToString();
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }
    }
}
