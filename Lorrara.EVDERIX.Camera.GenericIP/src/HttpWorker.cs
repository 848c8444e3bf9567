/*
 * Downloads a snapshot from an IP camera over HTTP and optionally crops and resizes it. It then
 * encodes the image and stores it as Base64 under "image" in the caller's dictionary. Settings
 * live in a Config instance that setConfig fills and getConfig reports. CapturaImagem first tries
 * with credentials chosen by the user name's prefix. If that download throws, it calls itself once
 * with loginAutomatico set, which forces Digest and lets a second failure be logged instead of
 * retried. Crop and resize errors are logged and skipped, so the image still comes back without
 * that step.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Reflection;
using Lorrara.EVDERIX.Lib;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Lorrara.EVDERIX.Camera.GenericIP
{
    public class HttpWorker : IHRFDevice
    {
        /// <summary>
        /// Callers use the default for loginAutomatico. Only the internal retry passes true.
        /// </summary>
        public void CapturaImagem(IDictionary<string, string> dictionary, bool loginAutomatico = false)
        {
            MyWebClient Client = new MyWebClient();

            string url = this.Config.Ip;

            // With a user name, the first attempt uses Basic or Digest according to the prefix,
            // and the retry always uses Digest. Without a user name, no credentials are attached.
            if (!String.IsNullOrEmpty(this.Config.Usuario) && !loginAutomatico)
            {
                Client.Credentials = GetCredentialCache();
            }
            else if (!String.IsNullOrEmpty(this.Config.Usuario))
            {
                Client.Credentials = GetCredentialCache(true);
            }

            try
            {
                byte[] imagemBytes = null;

                if (!loginAutomatico)
                {
                    try
                    {
                        imagemBytes = Client.DownloadData(url);
                    }
                    catch
                    {
                        // The nested call has loginAutomatico true and takes the plain download
                        // branch, so recursion stops at one level. Its failure is logged by that
                        // call's outer catch.
                        CapturaImagem(dictionary, true);
                        return;
                    }
                }
                else
                {
                    imagemBytes = Client.DownloadData(url);
                }

                using (MemoryStream memoryStream = new MemoryStream(imagemBytes))
                {
                    // GDI+ needs the source stream open for the image's lifetime, which is why all
                    // processing stays inside this using block.
                    Image imagemFinal = Image.FromStream(memoryStream);
                    byte[] imagemComprimida;

                    if (!this.Config.Original)
                    {
                        // Crop Image
                        try
                        {
                            if (!string.IsNullOrEmpty(this.Config.Cortar))
                            {
                                // "10;20;300;200" gives a rectangle at x 10 and y 20 that is 300
                                // wide and 200 high. Fewer than four parts or non-numeric parts
                                // throw, and the catch keeps the uncropped image.
                                var coordenadas = this.Config.Cortar.Split(';');
                                Image imagemCortada = CropImage(imagemFinal, new Rectangle(Convert.ToInt32(coordenadas[0]), Convert.ToInt32(coordenadas[1]), Convert.ToInt32(coordenadas[2]), Convert.ToInt32(coordenadas[3])));
                                // Each step disposes the image it replaces, so only the current
                                // bitmap stays alive.
                                imagemFinal.Dispose();
                                imagemFinal = imagemCortada;
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Log(this.GetType().ToString(), MethodBase.GetCurrentMethod().Name, e, EventLogEntryType.Error);
                        }

                        // Resize Image
                        try
                        {
                            // Both dimensions are required. If either one is empty, the resize
                            // step is skipped.
                            if (!string.IsNullOrEmpty(this.Config.Largura) && !string.IsNullOrEmpty(this.Config.Altura))
                            {
                                Image imagemRedimensionada = Resize(imagemFinal, Convert.ToInt32(this.Config.Largura), Convert.ToInt32(this.Config.Altura));
                                imagemFinal.Dispose();
                                imagemFinal = imagemRedimensionada;
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Log(this.GetType().ToString(), MethodBase.GetCurrentMethod().Name, e, EventLogEntryType.Error);
                        }
                    }

                    // tamanhoOriginal only changes the encoder here. The crop and resize above
                    // still apply unless Original is set.
                    if (this.Config.Original || dictionary.ContainsKey("tamanhoOriginal"))
                    {
                        imagemComprimida = ConversaoImagemHelper.GetArrayImage(imagemFinal, 100);
                    }
                    else
                    {
                        imagemComprimida = ConversaoImagemHelper.CompactImage(imagemFinal);
                    }

                    imagemFinal.Dispose();
                    dictionary["image"] = Convert.ToBase64String(imagemComprimida);
                }
            }
            catch (Exception e)
            {
                // Reached on a retry download failure, an undecodable response or an encoding
                // error. It leaves no "image" key.
                Logger.Log(this.GetType().ToString(), MethodBase.GetCurrentMethod().Name, e, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// A "Digest:" prefix on the user name, or the retry flag, selects Digest with the prefix
        /// removed from the user name. Digest is bound to the scheme, host and port of the URL so
        /// that it matches any path there. Otherwise Basic is bound to the full URL.
        /// </summary>
        private CredentialCache GetCredentialCache(bool loginDigestAutomatico = false)
        {
            Uri uri = new Uri(this.Config.Ip);

            if (this.Config.Usuario.StartsWith("Digest:") | loginDigestAutomatico)
            {
                return new CredentialCache 
                { 
                    { new Uri(uri.GetLeftPart(UriPartial.Authority)), "Digest", new NetworkCredential(this.Config.Usuario.Replace("Digest:", ""), this.Config.Senha) }
                };
            }
            else
            {
                return new CredentialCache 
                {
                    { uri, "Basic", new NetworkCredential(this.Config.Usuario, this.Config.Senha) }
                };
            }
        }

        /// <summary>
        /// Gives every request a 15-second timeout, so an unreachable camera fails the download,
        /// and triggers the retry, sooner than with the default.
        /// </summary>
        public class MyWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest w = base.GetWebRequest(address);
                w.Timeout = 15 * 1000;
                return w;
            }
        }

        public Config Config = new Config();

        public override void setConfig(byte[] data)
        {
            // An empty payload leaves the current settings untouched. Any other payload overwrites
            // every field, so a parameter missing from the payload gets whatever
            // extractStringParam returns for it.
            if (data.Length <= 0) return;
            this.Config.Ip = XMLTools.extractStringParam(data, "ip");
            this.Config.Usuario = XMLTools.extractStringParam(data, "usuario");
            this.Config.Senha = XMLTools.extractStringParam(data, "senha");
            this.Config.Altura = XMLTools.extractStringParam(data, "altura");
            this.Config.Largura = XMLTools.extractStringParam(data, "largura");
            this.Config.Qualidade = XMLTools.extractStringParam(data, "qualidade");
            this.Config.Cortar = XMLTools.extractStringParam(data, "cortar");
            // Only the exact string "1" turns Original on, and any other value turns it off.
            this.Config.Original = XMLTools.extractStringParam(data, "original") == "1";

        }

        public override byte[] getConfig()
        {
            IDictionary<string, string> retorno = new Dictionary<string, string>();
            // Apart from device_id, the keys are the same names setConfig reads. Original is
            // written back as "1" or "0".
            retorno["device_id"] = this.DeviceName;
            retorno["ip"] = Config.Ip;
            retorno["usuario"] = Config.Usuario;
            retorno["senha"] = Config.Senha;
            retorno["altura"] = Config.Altura;
            retorno["largura"] = Config.Largura;
            retorno["qualidade"] = Config.Qualidade;
            retorno["cortar"] = Config.Cortar;
            retorno["original"] = Config.Original ? "1" : "0";
            return XMLTools.createSuccessResponse(retorno);
        }

        /// <summary>
        /// Keeps the aspect ratio only when the source is larger than the box. The longer side
        /// takes its target and the other side is scaled with integer division. For example,
        /// 1920x1080 into 640x480 gives height 1080*640/1920 = 360, so the result is 640x360. A
        /// source that already fits is scaled to exactly nWidth by nHeight.
        /// </summary>
        public static Image Resize(Image img, int nWidth, int nHeight)
        {
            int iOriginalW = img.Width;
            int iOriginalH = img.Height;

            if ((iOriginalW > nWidth) || (iOriginalH > nHeight))
            {
                if (iOriginalW > iOriginalH)
                {
                    nHeight = (iOriginalH * nWidth / iOriginalW);
                }
                else
                {
                    nWidth = (iOriginalW * nHeight / iOriginalH);
                }
            }

            return img.GetThumbnailImage(nWidth, nHeight, null, new System.IntPtr(0));
        }

        /// <summary>
        /// Copies the region into a new bitmap with the same pixel format, and the caller owns and
        /// disposes it. The temporary full-size Bitmap is disposed here. A rectangle outside the
        /// image bounds makes Clone throw.
        /// </summary>
        private static Image CropImage(Image img, Rectangle cropArea)
        {
            using (Bitmap bmpImage = new Bitmap(img))
            {
                return bmpImage.Clone(cropArea, bmpImage.PixelFormat);
            }
        }
    }
}
