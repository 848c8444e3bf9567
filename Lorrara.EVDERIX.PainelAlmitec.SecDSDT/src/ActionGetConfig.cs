/*
 * Handles GET_CONFIG by getting the display device from the controller and request data and
 * returning that device's configuration response.
 */
namespace Lorrara.EVDERIX.PainelAlmitec.SecDSDT
{
    using Lorrara.EVDERIX.Lib;
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var disp = new EVDERIXDeviceFactory<IPReader>().getDevice(instanceController, data, false);

            return disp.getConfig();
        }
    }
}
