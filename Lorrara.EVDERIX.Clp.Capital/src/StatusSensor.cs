/*
 * Sensor presence states, reported to the host as their name text.
 */
namespace Lorrara.EVDERIX.Clp.Capital
{
    public enum StatusSensor
    {
        AUSENTE = 0,
        PRESENTE = 1
    }
}
