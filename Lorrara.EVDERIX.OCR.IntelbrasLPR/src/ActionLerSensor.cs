/*
 * Handles LER_SENSOR by resolving the SmartWorker device for the request and then returning a
 * success response with an empty parameter set. Only a failure while resolving the device yields
 * an error response with the exception message.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.OCR.IntelbrasLPR
{
    [EVDERIXAction(name = "LER_SENSOR")]
    public class ActionLerSensor : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            try
            {
                Dictionary<String, String> parameters = new Dictionary<string, string>();
                var factory = new EVDERIXDeviceFactory<SmartWorker>();
                var dev = factory.getDevice(instanceController, data, false);
                return XMLTools.createSuccessResponse(parameters, null);
            }
            catch (Exception ex)
            {
                return XMLTools.createErrorResponse(ex.Message);
            }
        }
    }
}
