/*
 * Serves the FECHAR_CANCELA action the same way as ABRIR_CANCELA; FecharCancela runs the same
 * pulse sequence as AbrirCancela.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Cancela.IntelbrasLPR
{
    [EVDERIXAction(name = "FECHAR_CANCELA")]
    public class ActionFecharCancela : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> deviceFactory = new EVDERIXDeviceFactory<HttpWorker>();

            HttpWorker hw = deviceFactory.getDevice(instanceController, data, false);


            hw.FecharCancela();

            // The success reply carries no fields, so callers learn of a failure only through the
            // exception from the HTTP step.
            return XMLTools.createSuccessResponse(new Dictionary<String, String>());
        }
    }
}
