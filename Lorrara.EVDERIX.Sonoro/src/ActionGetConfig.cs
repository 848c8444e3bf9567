/*
 * Handles GET_CONFIG by obtaining the speaker worker for the request and returning its current
 * configuration as XML.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Sonoro
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var speakerWorker = new EVDERIXDeviceFactory<SpeakerWorker>().getDevice(instanceController, data, false);
            return speakerWorker.getConfig();
        }
    }
}
