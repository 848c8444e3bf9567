/*
 * Handles SET_TAG by obtaining the HttpWorker device through the factory and returning a success
 * response built from whatever the device's SetTag adds to a new dictionary; the request data goes
 * only to the factory.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.RFID.WelteTraRF1000
{
    [EVDERIXActionAttribute(name = "SET_TAG")]
    public class ActionSetTag : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var welteTraRF1000Module = new EVDERIXDeviceFactory<HttpWorker>()
                .getDevice(instanceController, data, false);

            var parameters = new Dictionary<string, string>();
            welteTraRF1000Module.SetTag(parameters);

            return XMLTools.createSuccessResponse(parameters);
        }
    }
}
