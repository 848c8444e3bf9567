/*
 * Handles GET_PROPERTIES by getting the IpReader for the request and returning the fixed property
 * list that GetPropriedades writes into a fresh dictionary, wrapped as an XML success response.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Promag
{
    [EVDERIX.EVDERIXAction(name = "GET_PROPERTIES")]
    public class ActionGetProperties : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            IpReader device = factory.getDevice(instanceController, data, false);
            IDictionary<String, String> properties = new Dictionary<String, String>();

            device.GetPropriedades(properties);

            return XMLTools.createSuccessResponse(properties);
        }
    }
}
