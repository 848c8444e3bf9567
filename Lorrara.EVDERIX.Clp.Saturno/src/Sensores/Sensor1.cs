/*
 * Registers the presence sensor under "Sensor01", which differs from the class name, and exposes
 * statusSensor as a command that returns the SaturnoSensor result map.
 */
using Lorrara.EVDERIX.Clp.Saturno.Interfaces;
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Saturno.Sensores
{
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor1 : SaturnoSensor
    {
        public override string GetDeviceName()
        {
            return "Sensor01";
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> statusSensor()
        {
            return this.GetStatusSensor();
        }
    }
}
