/*
 * Exposes the LEITOR_RFID device Rfid2; lerRFID returns the inherited LerRfid result unchanged.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    [EVDERIXDeviceType(DeviceType = "LEITOR_RFID")]
    public class Rfid2 : IntelbrasRemoteRFID
    {
        public override string GetDeviceName()
        {
            return "Rfid2";
        }

        /// <summary>
        /// The declared response keys are tag_presente, tag and result, and no request parameters
        /// are taken.
        /// </summary>
        [EVDERIXCommand]
        [EVDERIXCmdResponseParams(new object[] { "tag_presente", "tag", "result" })]
        [EVDERIXCmdRequestParams(new object[] { })]
        public IDictionary<string, string> lerRFID()
        {
            return LerRfid();
        }
    }
}
