/*
 * Holds the controller's TCP address and port, which default to localhost and 502, plus the
 * sensor-inversion flag, which defaults to false.
 */
using System;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO
{
    public class Config
    {
        public string Ip { get; set; } = "localhost";
        public UInt16 Porta { get; set; } = 502;
        public bool InverterSinalSensor { get; set; }
    }
}
