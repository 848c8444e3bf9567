/*
 * Reports a presence sensor as PRESENTE or AUSENTE from a single gateway input and exposes that as
 * a command. Subclasses choose the input.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    public enum StatusSensor
    {
        AUSENTE = 0,
        PRESENTE = 1,
    }

    public abstract class Comm5Sensor : Comm5
    {
        public abstract int GetPosicao();

        [EVDERIXCommand]
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        public IDictionary<string, string> statusSensor()
        {
            try
            {
                ModbusIp.BusConnect();
                // GetStatusResult and GetStatus each connect and disconnect again. The first inner
                // disconnect closes the socket, so the outer finally finds nothing open.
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
                // An input reading true maps to PRESENTE.
                return (ModbusIp.LeituraEntrada(GetPosicao()) ? StatusSensor.PRESENTE : StatusSensor.AUSENTE).ToString();
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }
    }
}
