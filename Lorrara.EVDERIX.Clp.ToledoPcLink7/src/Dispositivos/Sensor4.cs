using TBR.PCLINK7;
using TBR.PCLINK7.Enums;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor4 : SensorImpl
    {
        public override EstadoSensorMCA GetStatus(DadosMCA dadosMca)
        {
            // Digital input 4 maps to a sensor state; any value other than Ativo or Desativado
            // yields Indefinido.
            switch (dadosMca.EstadoEntrada4)
            {
                case EstadoIOMCA.Ativo:
                    return EstadoSensorMCA.Ocultado;
                case EstadoIOMCA.Desativado:
                    return EstadoSensorMCA.Desocultado;
                default:
                    // Any input state without an explicit mapping here reports Indefinido rather
                    // than throwing.
                    return EstadoSensorMCA.Indefinido;
            }
        }
    }
}
