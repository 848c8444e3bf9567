/*
 * Talks to an IP camera over HTTP using the address and credentials in Config. setConfig fills
 * Config from XML request parameters, and getConfig returns those values along with DeviceName;
 * until setConfig runs, requests go to the loopback default. CapturaImagem fetches a snapshot,
 * re-encodes it as JPEG and passes it back base64-encoded through the caller's dictionary.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Dynamic;
using System.Security.AccessControl;
using System.Net;
using System.Drawing.Imaging;
using System.IO;
using System;

using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.IPVT
{
	public class HttpWorker : IHRFDevice
    {

        public Config Config = new Config();

        public void CapturaImagem(IDictionary<string, string> dictionary)
        {

            WebClient _webClient = new WebClient();
            String url = "http://"+this.Config.Ip+"/snapshot.cgi";
            // Registers the credential under the snapshot URI with the Basic scheme, so WebClient
            // can answer that endpoint's authentication challenge.
            var cache = new CredentialCache();
            cache.Add(new Uri(url), "Basic", new NetworkCredential(this.Config.Usuario, this.Config.Senha));
            _webClient.Credentials = cache;
            Image image;

          
            try
            {
                using (MemoryStream stream = new MemoryStream(_webClient.DownloadData(url)))
                {
                    using (image = Image.FromStream(stream))

                    using (MemoryStream stream2 = new MemoryStream())
                    {
                        // Whatever format the camera returns is re-encoded as JPEG at quality 70.
                        EncoderParameter encoderParameter = new EncoderParameter(Encoder.Quality, 70L);
                        ImageCodecInfo thisCodec = ConversaoImagemHelper.GetEncoderInfo("image/jpeg");
                        EncoderParameters parameters = new EncoderParameters(1);
                        parameters.Param[0] = encoderParameter;

                        image.Save(stream2, thisCodec, parameters);

                        // Written only after encoding succeeds; if any step throws, the key stays
                        // absent, which is how callers detect failure.
                        dictionary["image"] = Convert.ToBase64String(stream2.ToArray());
                    }
                }
            }
            catch (Exception)
            {

            }


        }

		public override void setConfig(byte[] data)
		{

			// An empty payload leaves the current Config unchanged.
			if (data.Length == 0) 
			{ 
				return;
			}

			this.Config.Ip = XMLTools.extractStringParam(data, "ip");
			this.Config.Usuario = XMLTools.extractStringParam(data, "usuario");
			this.Config.Senha = XMLTools.extractStringParam(data, "senha"); 

		}

		public override byte[] getConfig()
		{
			IDictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary ["device_id"] = DeviceName;
			dictionary ["ip"] = this.Config.Ip;
			dictionary ["usuario"] = this.Config.Usuario;
			dictionary ["senha"] = this.Config.Senha;
			return XMLTools.createSuccessResponse(dictionary, null);
		}
        
	}
}
