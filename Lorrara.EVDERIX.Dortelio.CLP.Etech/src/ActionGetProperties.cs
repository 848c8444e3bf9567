/*
 * Answers GET_PROPERTIES by letting the HttpWorker fill an empty dictionary with the parameter
 * names it accepts, each with a null value, and returning that dictionary as a success reply.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Dortelio.CLP.Etech
{
    [EVDERIXAction(name = "GET_PROPERTIES")]
    public class ActionGetProperties : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            HttpWorker wtc = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data);
            IDictionary<string, string> resultDictionary = new Dictionary<string, string>();

            wtc.GetPropriedades(resultDictionary);

            return XMLTools.createSuccessResponse(resultDictionary, null);
        }
    }
}
