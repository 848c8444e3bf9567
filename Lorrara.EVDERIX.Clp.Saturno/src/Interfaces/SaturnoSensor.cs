/*
 * Reads the presence sensor through the shared driver: GetStatusSensor connects, reads the status
 * reply, maps it to a word and disconnects in a finally block.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Saturno.Interfaces
{
    public enum StatusSensor
    {
        SensorBloqueado = 0,
        SensorDesbloqueado = 1,
        Indefindo = 2
    }

    public abstract class SaturnoSensor : Saturno
    {
        public override string GetStatus()
        {
            var ret = ModbusIp.StatusSensorSaturno();
            // SensorDesbloqueado gives "AUSENTE" and SensorBloqueado gives "PRESENTE"; Indefindo
            // gives "INDEFINIDO".
            if(ret == StatusSensor.SensorDesbloqueado)
            {
                return "AUSENTE";
            }else if(ret == StatusSensor.SensorBloqueado)
            {
                return "PRESENTE";
            }

            return "INDEFINIDO";
        }

        /// <summary>
        /// Marked as a command, so Execute can also reach it by the name GetStatusSensor.
        /// </summary>
        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> GetStatusSensor()
        {
            try
            {
                ModbusIp.BusConnect();

                var response = new Dictionary<string, string>();
                var retorno = this.GetStatus();
                response.Add("result", retorno);
                return response;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }
    }
}
