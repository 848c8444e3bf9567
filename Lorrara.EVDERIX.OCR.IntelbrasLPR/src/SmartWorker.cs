/*
 * Drives the camera through LPRBaseWorker. Startup and reconfiguration both run inicializa, login
 * and iniciaMonitoramentoCamera in that order, and only when an ip and a port are configured.
 * GetPlaca triggers a capture, waits on the isCapturaExecutada flag, and then reports the plate
 * from eventInfoCaptura.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

using Lorrara.EVDERIX.OCR.IntelbrasLPRBase;

namespace Lorrara.EVDERIX.OCR.IntelbrasLPR
{
    public class SmartWorker : LPRBaseWorker
    {
        public override void init()
        {
            if (String.IsNullOrEmpty(Config.ip) || Config.porta == 0)
                return;

            this.inicializa();
            this.login();
            this.iniciaMonitoramentoCamera();
        }

        public void GetPlaca(byte[] data, IDictionary<String, String> parameters)
        {              
          
            // Cleared first so that a flag left set by an earlier capture cannot end the wait
            // before this capture completes.
            isCapturaExecutada = false;
            this.CapturaImagem(); 

            // Polls once per second for at most 20 seconds; on timeout no plate is reported.
            for (int k = 0; k < 20; k++)
            {
                System.Threading.Thread.Sleep(1000);
                if (isCapturaExecutada)
                {                    
                    break;
                }
            }

            if (this.eventInfoCaptura != null && !String.IsNullOrEmpty(this.eventInfoCaptura.PlateNumber))
            {
                parameters.Add("placa", this.eventInfoCaptura.PlateNumber);
            }
            else {
                // An empty "placa" entry is still added, so callers always find the key after a
                // timeout or an empty reading.
                parameters.Add("placa", "");
            }

        }

        public override void setConfig(byte[] data)
        {            
            base.setConfig(data);

            if (String.IsNullOrEmpty(Config.ip) || Config.porta <= 0)
                return;

            this.paraMonitoramentoCamera();
            this.logout();

            this.inicializa();
            this.login();
            this.iniciaMonitoramentoCamera();
        }
        

    }
}
