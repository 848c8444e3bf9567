/*
 * Handles GET_PLACA by passing the request bytes to a new SmartWorker, which fills a dictionary
 * with the result. Any exception thrown on the way becomes an error response that carries only its
 * message.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX;

namespace Lorrara.EVDERIX.OCR.CalteLixLib
{
    [EVDERIXAction(name = "GET_PLACA")]
    public class ActionGetPlaca : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            try
            {
                Dictionary<string, string> RetParams = new Dictionary<string, string>();
                new SmartWorker().GetPlaca(data, RetParams);

                return XMLTools.createSuccessResponse(RetParams);
            }
            catch (Exception ex)
            {
                return XMLTools.createErrorResponse(ex.Message);
            }
        }
    }
}
