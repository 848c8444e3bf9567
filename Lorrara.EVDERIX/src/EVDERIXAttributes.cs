/*
 * Declares marker attributes. IHRFDevice.fillActions reads EVDERIXCommand on public methods and
 * DeviceType on the device class through reflection.
 */
namespace Lorrara.EVDERIX
{
    using System;

    public class EVDERIXActionAttribute :Attribute
    {
        public string name; //Mesma do método
    }

    public class EVDERIXCommandAttribute: Attribute
    { }

    public class EVDERIXDeviceTypeAttribute : Attribute
    {
        private string deviceType;

        public string DeviceType
        {
            get { return deviceType; }
            set { deviceType = value; }
        }
    }
}
