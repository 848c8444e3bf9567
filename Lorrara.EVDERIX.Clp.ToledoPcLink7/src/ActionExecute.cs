/*
 * Handles the EXECUTE request. It resolves the ModbusPcLink7 instance named by config_id, then
 * passes device_id, action and the params map to that instance's execute, which invokes the
 * matching command method by reflection; the command's result dictionary comes back wrapped as a
 * success response.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    [EVDERIXAction(name = "EXECUTE")]
    public class ActionExecute : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var factory = new EVDERIXDeviceFactory<ModbusPcLink7>();
            var configId = XMLTools.extractStringParam(data, "config_id");
            var modbusPcLink7 = factory.getDevice(instanceController, configId, false);
            var deviceId = XMLTools.extractStringParam(data, "device_id");
            var action = XMLTools.extractStringParam(data, "action");
            var prms = XMLTools.extractDic(data, "params");
            return XMLTools.createSuccessResponse(modbusPcLink7.execute(deviceId, action, prms));
        }
    }
}
