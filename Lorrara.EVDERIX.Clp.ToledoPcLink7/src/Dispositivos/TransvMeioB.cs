/*
 * SENSOR device that reports the state of middle transversal sensor B from each DadosMCA reading.
 */
using TBR.PCLINK7;
using TBR.PCLINK7.Enums;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class TransvMeioB : SensorImpl
    {
        public override EstadoSensorMCA GetStatus(DadosMCA dadosMca)
        {
            // Returned as is, so Indefinido or any other state passes through unchanged.
            return dadosMca.EstadoSensorTransversalDoMeioB;
        }
    }
}
