/*
 * Reads a presence sensor by sending one status query and classifying the reply line; each
 * subclass adds only the reply that marks its own sensor as present.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    public abstract class CapitalSensor : Capital
    {
        public const string STATUS = "23 4F 50 54 0D 0A";

        public const string PRESENTE = "#OPT000000";

        public abstract string GetPresente();

        #region Methods of IHRFDevice

        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> statusSensor()
        {
            return GetStatusResult();
        }
        #endregion

        public override string GetStatus()
        {
            string modbusRetorno = ModbusIp.WriteFromHexReadReturn(STATUS);

            // Two replies count as present: the shared PRESENTE text and the subclass value. For
            // Sensor1, "#OPT002000" gives PRESENTE while "#OPT008000" gives AUSENTE.
            if (PRESENTE.Equals(modbusRetorno))
            {
                return StatusSensor.PRESENTE.ToString();
            }
            else if (GetPresente().Equals(modbusRetorno))
            {
                return StatusSensor.PRESENTE.ToString();
            }
            else
            {
                return StatusSensor.AUSENTE.ToString();
            }
        }
    }
}
