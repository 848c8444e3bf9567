/*
 * Drives a camera through LPRBaseWorker to take one image on demand and to reconnect after a
 * configuration change. A capture initializes, logs in and starts monitoring, triggers the base
 * capture, then polls isCapturaExecutada. Whatever buffer eventInfoCaptura then holds is decoded,
 * compacted and returned as Base64 text under the "image" key.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Net.Sockets;
using System.Drawing;
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX.OCR.IntelbrasLPRBase;

namespace Lorrara.EVDERIX.Camera.IntelbrasLPR
{
    public class HttpWorker : LPRBaseWorker
    {
        public HttpWorker()
        {
        }

        public void CapturaImagem(IDictionary<string, string> dictionary)
        {
            inicializa();
            login();
            iniciaMonitoramentoCamera();

            isCapturaExecutada = false;
            CapturaImagem();

            // Polls once per second for at most 20 seconds. The check runs after each sleep, so
            // even an instant capture waits one second.
            for (int i = 0; i < 20; i++)
            {
                Thread.Sleep(1000);
                if (isCapturaExecutada)
                {
                    break;
                }
            }

            // CapturaImagem clears this before triggering, so after a timeout it holds no previous
            // capture's buffer.
            if (eventInfoCaptura != null && eventInfoCaptura.Buffer != null)
            {
                using (MemoryStream ms = new MemoryStream(eventInfoCaptura.Buffer))
                {
                    try
                    {
                        // A buffer that cannot be decoded as an image raises an exception carrying
                        // only the original message.
                        using (Image imagem = Bitmap.FromStream(ms))
                        {
                            byte[] imagemCompactada =
                                ConversaoImagemHelper.CompactImage(imagem);

                            dictionary["image"] = Convert.ToBase64String(imagemCompactada);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new Exception(e.Message);
                    }
                }
            }
        }

        public override void setConfig(byte[] data)
        {
            base.setConfig(data);
            // Reconnection runs only when the applied config has a non-empty ip and a port above
            // zero. Otherwise only the base setConfig runs.
            if (!String.IsNullOrEmpty(Config.ip) && Config.porta > 0)
            {
                // Monitoring and the session are stopped first, then initialization and login run
                // again so that they use the new settings.
                paraMonitoramentoCamera();
                logout();
                inicializa();
                login();
                iniciaMonitoramentoCamera();
            }
        }
    }
}
