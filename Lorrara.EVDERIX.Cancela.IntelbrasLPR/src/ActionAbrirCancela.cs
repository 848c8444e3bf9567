/*
 * Serves the ABRIR_CANCELA action: it gets an HttpWorker for the calling controller from the
 * request bytes and fires the output pulse.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Cancela.IntelbrasLPR
{
    [EVDERIXAction(name = "ABRIR_CANCELA")]
    public class ActionAbrirCancela : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> deviceFactory = new EVDERIXDeviceFactory<HttpWorker>();

            HttpWorker hw = deviceFactory.getDevice(instanceController, data, false);

            // This blocks through three HTTP calls and 800 ms of sleeps, and any failure throws
            // before a success reply is built.
            hw.AbrirCancela();

            return XMLTools.createSuccessResponse(new Dictionary<String, String>());
        }
    }
}
