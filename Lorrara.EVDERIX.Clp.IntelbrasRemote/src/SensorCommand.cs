/*
 * Holds one sensor parsed from an st_sensor reply: its number, a status digit (OFF, ON, ALARME or
 * INDEFINIDO) and whether its logic is inverted.
 */
namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public class SensorCommand
    {
        public int NumeroSensor { get; set; }
        public StatusSensorClp StatusSensorCommand { get; set; }
        public LogicaSensor LogicaSensorCommand { get; set; }

        public enum LogicaSensor
        {
            NORMAL = 0,
            INVERTIDA = 1
        }

        public enum StatusSensorClp
        {
            OFF = 0,
            ON = 1,
            ALARME = 2,
            INDEFINIDO = 3
        }
    }
}
