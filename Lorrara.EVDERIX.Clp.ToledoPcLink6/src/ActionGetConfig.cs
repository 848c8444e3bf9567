/*
 * Handles GET_CONFIG by resolving the ModbusPcLink6 instance for the request's config_id and
 * returning its configuration (device_id, ip, porta, versaoPcLink) as a success response.
 */
using System;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6
{
    [EVDERIXActionAttribute(name="GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusPcLink6> deviceFactory = new EVDERIXDeviceFactory<ModbusPcLink6>();
            String configId = XMLTools.extractStringParam(data, "config_id");
            ModbusPcLink6 device = deviceFactory.getDevice(instanceController, configId, false);

            return device.getConfig();
        }
    }
}
