/*
 * Handles GET_TAG: the factory supplies the HttpWorker device, whose GetTag connects to the reader
 * if needed and adds the last tag seen on the configured antenna, which is returned as a success
 * response.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.RFID.WelteTraRF1000
{
    [EVDERIXActionAttribute(name = "GET_TAG")]
    public class ActionGetTag : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var welteTraRF1000Module = new EVDERIXDeviceFactory<HttpWorker>()
                .getDevice(instanceController, data, false);

            var parameters = new Dictionary<string, string>();
            welteTraRF1000Module.GetTag(parameters);

            return XMLTools.createSuccessResponse(parameters);
        }
    }
}
