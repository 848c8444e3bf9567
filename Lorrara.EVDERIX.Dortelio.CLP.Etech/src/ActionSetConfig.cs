/*
 * Answers SET_CONFIG by handing the raw request bytes to the worker, saving them under this
 * module's id and the worker's device name, and replying with status OK.
 */
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Dortelio.CLP.Etech
{
    using Lorrara.EVDERIX.Lib;

    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {						

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {

            HttpWorker wtc = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, true);

            wtc.setConfig(data);

            // HttpWorker.setConfig has an empty body, so this save is the only thing done with the
            // request data.
            ConfigTools.SaveConfig(new ModuleID().getId(), wtc.DeviceName, data);

            Dictionary <string, string> resultados = new System.Collections.Generic.Dictionary <string, string> ();
            resultados ["status"] = "OK";
            return XMLTools.createSuccessResponse(resultados, null);
        }

    }
}
