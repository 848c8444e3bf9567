namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    /// <summary>
    /// sensor com nome único
    /// </summary>
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor : IntelbrasRemoteSensor
    {
        /// <summary>
        /// The host finds and attaches each sensor by this name, so it must stay distinct from the
        /// names returned by Sensor2 and Sensor3.
        /// </summary>
        public override string GetDeviceName()
        {
            return "Sensor1";
        }
    }

    /// <summary>
    /// segundo sensor com nome único
    /// </summary>
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor2 : IntelbrasRemoteSensor
    {
        /// <summary>
        /// Changing this string breaks attachment for any configuration that refers to the second
        /// sensor by this name.
        /// </summary>
        public override string GetDeviceName()
        {
            return "Sensor2";
        }
    }

    /// <summary>
    /// terceiro sensor com nome único
    /// </summary>
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor3 : IntelbrasRemoteSensor
    {
        public override string GetDeviceName()
        {
            return "Sensor3";
        }
    }
}
