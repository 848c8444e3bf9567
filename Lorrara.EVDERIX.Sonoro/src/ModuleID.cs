/*
 * Identifies the sound module to the host with a fixed id, a display name and the device type
 * SONORO.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Sonoro
{
    public class ModuleID : IModuleID
    {
        public string getId() { return "{AF4C122D-DDB5-A0C2-DE05-38FB4A8C02810}"; }
        public string getNome() { return "Biblioteca de Comunicação Sonora"; }
        public string getDeviceType() { return "SONORO"; }
    }
}
