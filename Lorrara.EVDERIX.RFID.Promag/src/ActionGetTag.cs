/*
 * Handles GET_TAG: the request's IpReader connects, waits for a reading and closes, and whatever
 * it added to a fresh dictionary is returned as an XML success response.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Promag
{
    [EVDERIX.EVDERIXAction(name = "GET_TAG")]
    public class ActionGetTag : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            IpReader device = factory.getDevice(instanceController, data, false);
            IDictionary<String, String> dictionary = new Dictionary<String, String>();

            device.GetTag(dictionary);

            return XMLTools.createSuccessResponse(dictionary);
        }
    }
}
