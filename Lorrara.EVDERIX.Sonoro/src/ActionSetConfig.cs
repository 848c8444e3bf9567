/*
 * Handles SET_CONFIG by applying the request data to the speaker worker. It then stores the same
 * raw bytes under this module's id and the worker's device name, and answers with status OK.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Sonoro
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var speakerWorker = new EVDERIXDeviceFactory<SpeakerWorker>().getDevice(instanceController, data, true);
            // If setConfig throws, the exception escapes before anything is saved or answered.
            speakerWorker.setConfig(data);

            IModuleID mod = new ModuleID();
            ConfigTools.SaveConfig(mod.getId(), speakerWorker.DeviceName, data);

            var dictionary = new Dictionary<string, string> { { "status", "OK" } };
            return XMLTools.createSuccessResponse(dictionary, null);
        }
    }
}
