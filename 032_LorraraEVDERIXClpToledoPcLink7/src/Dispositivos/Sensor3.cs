using TBR.PCLINK7;
using TBR.PCLINK7.Enums;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor3 : SensorImpl
    {
        public override EstadoSensorMCA GetStatus(DadosMCA dadosMca)
        {
            // Digital input 3 maps to a sensor state; any value other than Ligado or Desligado
            // yields Indefinido.
            switch (dadosMca.EstadoEntrada3)
            {
                case EstadoIOMCA.Ligado:
                    return EstadoSensorMCA.Ligado;
                case EstadoIOMCA.Desligado:
                    return EstadoSensorMCA.Desligado;
                default:
                    // Any input state without an explicit mapping here reports Indefinido rather
                    // than throwing.
                    return EstadoSensorMCA.Indefinido;
            }
        }
    }
}
