/*
 * Answers GET_CONFIG by resolving the request's IpReader device and returning its current settings
 * (device id, ip, porta, display options) as a response.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.PainelSpiderCRC16
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig: IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            return new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, false).getConfig();
        }
    }
}
