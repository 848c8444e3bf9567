/*
 * Handles GET_CONFIG by resolving the ModbusPcLink7 instance for config_id and returning its
 * getConfig bytes unchanged.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var factory = new EVDERIXDeviceFactory<ModbusPcLink7>();
            var configId = XMLTools.extractStringParam(data, "config_id");
            var mcaModBus = factory.getDevice(instanceController, configId, false);

            // getConfig already builds a success response, so nothing more is wrapped here.
            return mcaModBus.getConfig();
        }
    }
}
