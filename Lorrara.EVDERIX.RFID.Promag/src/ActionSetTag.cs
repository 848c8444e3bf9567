/*
 * Handles SET_TAG by getting the request's IpReader, passing it an empty dictionary through
 * SetTag, and returning whatever entries that dictionary then holds as an XML success response.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Promag
{
    [EVDERIX.EVDERIXAction(name = "SET_TAG")]
    public class ActionSetTag : IHRFAction
    {
        #region EVDERIXCore

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            IpReader device = factory.getDevice(instanceController, data, false);
            IDictionary<String, String> dictionary = new Dictionary<String, String>();

            device.SetTag(dictionary);

            return XMLTools.createSuccessResponse(dictionary);
        }

        #endregion
    }
}
