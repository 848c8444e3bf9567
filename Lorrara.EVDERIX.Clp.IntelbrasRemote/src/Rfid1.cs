/*
 * Exposes the LEITOR_RFID device Rfid1, whose one command, lerRFID, returns the inherited LerRfid
 * result unchanged.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;
using System.IO.Ports;
using System.Security.Cryptography;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    [EVDERIXDeviceType(DeviceType = "LEITOR_RFID")]
    public class Rfid1 : IntelbrasRemoteRFID
    {
        /// <summary>
        /// If ModbusIPIntelbrasRemote.init registers this type, this name becomes its DeviceName
        /// and its key in Devices.
        /// </summary>
        public override string GetDeviceName()
        {
            return "Rfid1";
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
