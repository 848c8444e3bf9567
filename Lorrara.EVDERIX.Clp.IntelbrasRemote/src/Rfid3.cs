/*
 * Exposes the LEITOR_RFID device Rfid3; lerRFID returns the inherited LerRfid result unchanged.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    [EVDERIXDeviceType(DeviceType = "LEITOR_RFID")]
    public class Rfid3 : IntelbrasRemoteRFID
    {
        /// <summary>
        /// Unique among Rfid1 to Rfid5, so each reader gets its own entry when init keys Devices by
        /// this name.
        /// </summary>
        public override string GetDeviceName()
        {
            return "Rfid3";
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams(new object[] { "tag_presente", "tag", "result" })]
        [EVDERIXCmdRequestParams(new object[] { })]
        public IDictionary<string, string> lerRFID()
        {
            return LerRfid();
        }
    }
}
