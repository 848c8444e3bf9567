/*
 * Handles GET_CONFIG by resolving the controller for the request's config_id and returning its
 * current connection and reader settings, already serialized as a success response.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusIPIntelbrasCT3000> lFactory = new EVDERIXDeviceFactory<ModbusIPIntelbrasCT3000>();

            string lConfigId = XMLTools.extractStringParam(data, "config_id");

            ModbusIPIntelbrasCT3000 lClassPtrCLP = lFactory.getDevice(instanceController, lConfigId, false);
            
            return lClassPtrCLP.getConfig();
        }
    }
}
