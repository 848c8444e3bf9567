/*
 * Pulses the device's first alarm output over its HTTP CGI interface. Each move sends a
 * configManager setConfig request that sets AlarmOut[0].Mode, using the ip, porta, usuario and
 * senha from the inherited Config.
 */
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX.OCR.IntelbrasLPRBase;
using System;
using System.Net;
using System.Threading;

namespace Lorrara.EVDERIX.Cancela.IntelbrasLPR
{
    public class HttpWorker : LPRBaseWorker
    {
        const int SINAL_ABERTO = 1;
        const int SINAL_FECHADO = 0;

        public void AbrirCancela()
        {
            ControlaCancela();
        }

        public void FecharCancela()
        {
            ControlaCancela();
        }

        /// <summary>
        /// Sends mode 0, waits 300 ms, sends 1, waits 500 ms, then sends 0 again, so the output
        /// ends at SINAL_FECHADO after a half-second pulse. The caller blocks for about 800 ms plus
        /// request time.
        /// </summary>
        private void ControlaCancela()
        {
            MovimentaCancela(SINAL_FECHADO);
            Thread.Sleep(300);
            MovimentaCancela(SINAL_ABERTO);
            Thread.Sleep(500);
            MovimentaCancela(SINAL_FECHADO);
        }


        void MovimentaCancela( int mode)
        {
            
            string uri = string.Format("http://{0}:{1}/cgi-bin/configManager.cgi?action=setConfig&AlarmOut[0].Mode={2}&AlarmOut[0].Name=port1",Config.ip.Trim(),Config.porta,mode);

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
            WebClient client = new WebClient();
            client.Credentials = new NetworkCredential(Config.usuario.Trim(), Config.senha);

            try
            {
               client.DownloadString(uri);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception that carries only the original
                // message.
                throw new Exception(string.Format(ex.Message));
            }
        }
    }
}
