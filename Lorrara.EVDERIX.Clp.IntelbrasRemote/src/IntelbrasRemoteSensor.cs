/*
 * Reports a presence sensor. The configured SENSOR input is read over the bus and reported as
 * PRESENTE when true and AUSENTE otherwise. The statusSensor command gets this answer through
 * GetStatusResult.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public abstract class IntelbrasRemoteSensor : IntelbrasRemote
    {
        [EVDERIXCommand()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<String, String> statusSensor()
        {
            try
            {
                ModbusIp.BusConnect();
                ModbusIp.CONEXOES_ATIVAS++;
                // GetStatusResult calls GetStatus, which connects and counts again inside this
                // outer bracket.
                return GetStatusResult();
            }
            finally
            {
                ModbusIp.CONEXOES_ATIVAS--;
                ModbusIp.BusDisconnect();
            }
        }

        public override string GetStatus()
        {
            try
            {
                ModbusIp.BusConnect();
                ModbusIp.CONEXOES_ATIVAS++;
                try
                {
                    // If no sensor number matches, GetParametros gives -1, and that value is
                    // passed to LeituraEntrada unchanged.
                    if (ModbusIp.LeituraEntrada(GetParametros(TipoPosicao.SENSOR)))
                        return StatusSensor.PRESENTE.ToString();
                    else
                        return StatusSensor.AUSENTE.ToString();
                }
                catch (Exception erro)
                {
                    Logger.Log("Lorrara.EVDERIX.Clp.IntelbrasRemote.InterfacesIntelbrasRemote", "GetStatus", erro, System.Diagnostics.EventLogEntryType.Error);
                    // Failures in the lookup or the read are logged and reported as AUSENTE, so
                    // GetStatusResult's wrapping never sees them. A failure in BusConnect above
                    // still propagates.
                    return StatusSensor.AUSENTE.ToString();
                }
            }
            finally
            {
            
                ModbusIp.CONEXOES_ATIVAS--;
                ModbusIp.BusDisconnect();
            }
        }
    }
}
