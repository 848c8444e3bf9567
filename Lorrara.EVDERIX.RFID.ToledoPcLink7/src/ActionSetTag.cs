using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.RFID.ToledoPcLink7
{
    /// <summary>
    /// Writing a tag is not implemented: SetTag answers with that error.
    /// </summary>
    [EVDERIXAction(name = "SET_TAG")]
    public class ActionSetTag : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            IpReader device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data);
            IDictionary<string, string> tag = new Dictionary<string, string>();
            return device.SetTag(tag);
        }
    }
}
