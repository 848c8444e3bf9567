/*
 * Reads one sensor's state through the shared bus object. The statusSensor command is marked for
 * EXECUTE dispatch and calls GetStatusSensor, which connects, reads the bit at GetPosicao() and
 * disconnects, returning the state under "result". ModbusIp is set only by ModbusSaturnoGPIO.init.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO
{
    public abstract class SensorSaturnoGPIO : SaturnoGPIO
    {

        public enum StatusSensor
        {
            AUSENTE,
            PRESENTE,
            INDEFINIDO
        }

        public abstract int GetPosicao();

        [EVDERIXCommand()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> statusSensor()
        {
            return GetStatusSensor();
        }

        public IDictionary<string, string> GetStatusSensor()
        {
            try
            {
                ModbusIp.BusConnect();
                string status = GetStatus();
                return new Dictionary<string, string>() { { "result", status } };
            }
            finally
            {
                // This runs even when the query throws, so a failed read still closes the
                // connection.
                ModbusIp.BusDisconnect();
            }
        }

        public override string GetStatus()
        {
            StatusSensor status = ModbusIp.ConsultaStatusSensor(GetPosicao());
            if (status == StatusSensor.PRESENTE)
            {
                return "PRESENTE";
            }
            if (status == StatusSensor.AUSENTE)
            {
                return "AUSENTE";
            }
            return "INDEFINIDO";
        }
    }
}
