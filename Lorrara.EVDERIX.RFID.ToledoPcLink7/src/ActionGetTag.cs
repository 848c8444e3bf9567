/*
 * Answers GET_TAG by having the resolved IpReader read a tag, which can block for about a minute,
 * and returning any placa_cavalo entry as a success response.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.RFID.ToledoPcLink7
{
    [EVDERIXAction(name = "GET_TAG")]
    public class ActionGetTag : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            IpReader device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data);
            IDictionary<string, string> tag = new Dictionary<string, string>();
            device.GetTag(tag);
            return XMLTools.createSuccessResponse(tag, null);
        }
    }
}
