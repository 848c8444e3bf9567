/*
 * Handles GET_PLACA by resolving the SmartWorker device and asking it for a plate reading, which
 * it writes into a fresh dictionary that is returned as a success response. Any exception becomes
 * an error response carrying its message.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.OCR.IntelbrasLPR
{
    [EVDERIXAction(name = "GET_PLACA")]
    public class ActionGetPlaca : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            try
            {
                Dictionary<String, String> parameters = new Dictionary<string, string>();
                var factory = new EVDERIXDeviceFactory<SmartWorker>();
                var dev = factory.getDevice(instanceController, data, false);
                // Blocks for up to about 20 seconds while the device waits for a capture.
                dev.GetPlaca(data, parameters);
                return XMLTools.createSuccessResponse(parameters, null);
            }
            catch (Exception ex)
            {
                return XMLTools.createErrorResponse(ex.Message);
            }
        }
    }
}
