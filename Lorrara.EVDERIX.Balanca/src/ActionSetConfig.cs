/*
 * Applies and persists a new configuration for the named serial device, and always answers with
 * status OK.
 */
using System.Collections.Generic;
using System.Text;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var nomeDevice = XMLTools.extractStringParam(data, "device_id");
            string response = Encoding.UTF8.GetString(data);

            // The simulated "LORRARA" device and requests without a name are skipped silently, yet
            // they still receive OK.
            if (!string.IsNullOrEmpty(nomeDevice) && !nomeDevice.Equals("LORRARA"))
            {
                // The factory gets true here, unlike the read-only actions. setConfig reopens the
                // port with the new settings before the raw request is saved under this module's
                // id and the device name.
                new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, true).setConfig(data);
                ConfigTools.SaveConfig(new ModuleID().getId(), nomeDevice, data);
            }


            var retorno = new Dictionary<string, string>();
            retorno["status"] = "OK";

            return XMLTools.createSuccessResponse(retorno);
        }
    }
}
