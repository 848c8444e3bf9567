/*
 * Defines the device named Semaforo2, with fixed positions of green output 5 and red output 3. Its
 * commands forward to the shared Comm5Semaforo logic.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using static Lorrara.EVDERIX.Lib.Converters;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class Semaforo2 : Comm5Semaforo
    {
        /// <summary>
        /// These positions are used only when VerdeSemaforo2 or VermSemaforo2 in Config is empty.
        /// </summary>
        public override int GetPosicaoVerde() { return 5; }
        public override int GetPosicaoVermelho() { return 3; }
        /// <summary>
        /// The exact name selects the Semaforo2 Config fields and is the device_id that execute
        /// looks up.
        /// </summary>
        public override string GetDeviceName() { return "Semaforo2"; }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> abrirSemaforo()
        {
            return Abrir();
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> fecharSemaforo()
        {
            return Fechar();
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> statusSemaforo()
        {
            return GetStatusResult();
        }
    }
}
