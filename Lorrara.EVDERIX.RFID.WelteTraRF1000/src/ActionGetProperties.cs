/*
 * Handles GET_PROPERTIES by obtaining the HttpWorker device through the factory, letting it fill a
 * fresh dictionary with its property entries, and returning those entries as a success response.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.RFID.WelteTraRF1000
{
    [EVDERIXActionAttribute(name = "GET_PROPERTIES")]
    public class ActionGetProperties : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var welteTraRF1000Module = new EVDERIXDeviceFactory<HttpWorker>()
                .getDevice(instanceController, data, false);

            var parameters = new Dictionary<string, string>();
            welteTraRF1000Module.GetPropriedades(parameters);

            return XMLTools.createSuccessResponse(parameters);
        }
    }
}
