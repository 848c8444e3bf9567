/*
 * Talks to the camera over HTTP. CapturaImagem downloads one snapshot and shrinks it with Resize
 * toward 300x240. It re-encodes the result as JPEG at quality 70 and stores it Base64-encoded
 * under "image". setConfig and getConfig move the shared Config to and from XMLTools parameters,
 * so the address and credentials only take effect after setConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;

using Lorrara.EVDERIX.Lib;

using System.Drawing;
using System.Drawing.Imaging;

namespace Lorrara.EVDERIX.Camera.Sony.SNC
{
    public class HttpWorker:IHRFDevice
    {


        public Config Config = new Config();

        #region métodos


        /// <summary>
        /// Realiza a capturo de imagem da câmera 
        /// </summary>
        /// <param name="dictionary">
        /// Dictionary conténdo a imagem convertida em Base64
        /// Chave : image
        /// </param>
        public void CapturaImagem(IDictionary<string, string> dictionary)
        {

            var webClient = new WebClient();

            string url = string.Format("http://{0}/oneshotimage1", this.Config.Ip);

            // Credentials are attached only when a user name is set. They are registered for Basic
            // authentication against this exact URL.
            if (!String.IsNullOrEmpty(this.Config.Usuario))
            {
                var credentialCache = new CredentialCache()
                {
                    { new Uri(url), "Basic", new NetworkCredential(this.Config.Usuario, this.Config.Senha) }
                };
                webClient.Credentials = credentialCache;
            }

            //Faz o download da imagem
            try
            {
                // The response is fully buffered before decoding. A network, authentication or
                // image-format error lands in the empty catch, and no key is written.
                using (var stream = new MemoryStream(webClient.DownloadData(url)))
                {
                    using (var original = Image.FromStream(stream))
                    using (var img = Resize(original, 300, 240))

                    //Compacta a imagem
                    using (var convert_stream = new MemoryStream())
                    {
                        EncoderParameter qualityParam = new
                                      EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 70L);

                        ImageCodecInfo imageCodecInfo =
                             ConversaoImagemHelper.GetEncoderInfo("image/jpeg");

                        EncoderParameters encoderParams = new EncoderParameters(1);
                        encoderParams.Param[0] = qualityParam;

                        img.Save(convert_stream, imageCodecInfo, encoderParams);

                        //Adiciona a imagem capturada no dictionary
                        dictionary["image"] = Convert.ToBase64String(convert_stream.ToArray());

                    }

                }
            }
            catch{}
        }

        /// <summary>
        /// Redimensiona uma imagem
        /// </summary>
        /// <param name="img">Imagem original.</param>
        /// <param name="nWidth">Nova largura.</param>
        /// <param name="nHeight">Nova altura.</param>
        public static Image Resize(Image img, int nWidth, int nHeight)
        {


            int w = img.Width;
            int h = img.Height;

            // An image that already fits is stretched to exactly nWidth x nHeight, so 200x100
            // becomes 300x240.
            if (w <= nWidth && h <= nHeight)
                return img.GetThumbnailImage(nWidth, nHeight, null, new IntPtr(0));


            // Método resposanvel pelo processo de rediminesionar uma imagem
            if (w > h)
            {
                //Nova altura será (altura * novaLargura)/largura antiga  
                nHeight = (h * nWidth) / w;
            }
            else
            {
                //Nova largura será (largura antiga * novaAltura)/altura  
                nWidth = (w * nHeight) / h;
            }
            // Larger images keep their aspect ratio using integer division. For 640x480 the height
            // becomes 480*300/640 = 225, giving 300x225. For 480x640 the width becomes 480*240/640
            // = 180, giving 180x240.
            return img.GetThumbnailImage(nWidth, nHeight, null, new IntPtr(0));


        }



        #region métodos herdados
        public override void setConfig(byte[] data)
        {
            // An empty payload keeps the current Config instead of clearing it.
            if (data.Length == 0) return;

            Config.Ip = XMLTools.extractStringParam(data, "ip");
            Config.Usuario = XMLTools.extractStringParam(data, "usuario");
            Config.Senha = XMLTools.extractStringParam(data, "senha");

        }

        public override byte[] getConfig()
        {
            //Criando um dictionary com a configuração e serializando
            Dictionary<string, string> dicConfig = new Dictionary<string, string>();

            // ip, usuario and senha use the same keys that setConfig extracts. device_id comes
            // from DeviceName.
            dicConfig["device_id"] = this.DeviceName;
            dicConfig["ip"] = Config.Ip;
            dicConfig["usuario"] = Config.Usuario;
            dicConfig["senha"] = Config.Senha;

            return XMLTools.createSuccessResponse(dicConfig, null);
        }

        #endregion métodos herdados

        #endregion
    }
}
