using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.RFID.ToledoPcLink7
{
    /// <summary>
    /// SetTag leaves the dictionary untouched, so this action always answers success with an empty
    /// result.
    /// </summary>
    [EVDERIXAction(name = "SET_TAG")]
    public class ActionSetTag : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            IpReader device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data);
            IDictionary<string, string> tag = new Dictionary<string, string>();
            device.SetTag(tag);
            return XMLTools.createSuccessResponse(tag, null);
        }
    }
}
