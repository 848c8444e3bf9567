/*
 * Defines the reset device registered as Reset1, whose only command sends one fixed hex sequence
 * and answers OK whatever the reply.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXDeviceType(DeviceType="RESET")]
    public class Reset1 : Capital
    {
        #region Methods of IHRFDevice

        /// <summary>
        /// No status query exists for this device, and it exposes no status command, so
        /// GetStatusResult is not reached through execute.
        /// </summary>
        public override string GetStatus()
        {
            return null;
        }

        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> reset()
        {
            IDictionary<string, string> result = new Dictionary<string, string>();

            string modbusRetorno = ModbusIp.WriteFromHexReadReturn("23 52 4C 45 00 0D 0A");

            result.Add("result", "OK");

            return result;
        }

        #endregion

        public override string GetDeviceName()
        {
            return "Reset1";
        }
    }
}
