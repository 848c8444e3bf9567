/*
 * SENSOR device that reports the state of transversal sensor B from each DadosMCA reading.
 */
using TBR.PCLINK7;
using TBR.PCLINK7.Enums;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class TransversalB : SensorImpl
    {
        public override EstadoSensorMCA GetStatus(DadosMCA dadosMca)
        {
            // Returned as is, with no mapping from a digital input as in Sensor1.
            return dadosMca.EstadoSensorTransversalB;
        }
    }
}
