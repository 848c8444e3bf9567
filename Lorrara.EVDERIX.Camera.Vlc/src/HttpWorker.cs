/*
 * Captures one still frame from a VLC-playable location and holds the per-device settings that
 * drive it. CapturaImagem starts the static VLC context once and plays the location in a temporary
 * VlcControl. It waits, polls for a snapshot into a per-device temp JPEG, and puts the image,
 * Base64-encoded, into the caller's dictionary. setConfig and getConfig move the same request keys
 * into and out of Config.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using Vlc.DotNet.Forms;
using Vlc.DotNet.Core;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using Vlc.DotNet.Core.Medias;
using System.Windows.Forms;
using System.Threading;

namespace Lorrara.EVDERIX.Camera.Vlc
{
    public class HttpWorker : IHRFDevice
    {
        /// <summary>
        /// {0} is the device name, so each device gets its own temp file, e.g. imageVlc_cam1.jpg.
        /// </summary>
        public const string PATCH_IMAGE = "imageVlc_{0}.jpg";
        public const Int16 DELAY_TIME = 1;

        public Config Config = new Config();

        private string _filePatch;
        /// <summary>
        /// Static, so captures run one at a time across every HttpWorker instance, even for
        /// different devices.
        /// </summary>
        private static readonly object lockObject = new object();
        
        public void CapturaImagem(IDictionary<string, string> dictionary)
        {
            Initialize();
            string temporaryDirectory = Path.GetTempPath();
            _filePatch =temporaryDirectory + String.Format(PATCH_IMAGE, this.DeviceName);

            lock (lockObject)
            {
                // apaga a imagem anterior
                if (File.Exists(_filePatch)) 
                {
                    // Needed because the file is read after the loop whether or not a snapshot
                    // arrived; a leftover file would be returned as a new capture.
                    File.Delete(_filePatch);
                }

                VlcControl vlcControl = new VlcControl();
                try {

                    bool isCaptured = false;

                    vlcControl.BackColor = System.Drawing.Color.Black;
                    vlcControl.Dock = System.Windows.Forms.DockStyle.Fill;
                    vlcControl.Location = new System.Drawing.Point(0, 0);
                    vlcControl.Name = "vlcControl";
                    vlcControl.Rate = 0F;
                    vlcControl.Size = new System.Drawing.Size(592, 270);
                    // The handler only sets a flag that the polling loop checks to stop early.
                    vlcControl.SnapshotTaken += delegate(VlcControl sender, VlcEventArgs<String> e)
                    {
                        isCaptured = true;
                    };

                    LocationMedia media = new LocationMedia(Config.Location);
                    if (Config.Location == "dshow://")
                    {
                        media.AddOption(":dshow-adev=none");
                    }

                    vlcControl.Media = media;

                    vlcControl.Play();

                    //aguarda o tempo para camera iniciar
                    int delay = (Config.Delay * 1000);
                    if (Config.Location == "dshow://")
                    {
                        // Delay is in seconds with a floor: Delay 0 waits 1500 ms for dshow and 50
                        // ms otherwise, and Delay 3 waits 3000 ms.
                        Thread.Sleep(delay > 1500 ? delay : 1500);
                    }
                    else
                    {
                        Thread.Sleep(delay > 50 ? delay : 50);
                    }

                    try {
                        // Up to six tries, 250 ms apart; a snapshot is requested only while the
                        // media is playing, and the loop ends once SnapshotTaken has fired.
                        for (int i = 0; i <= 5; i++)
                        {
                            if (vlcControl.IsPlaying)
                            {
                                // Unset or non-positive dimensions fall back to 360 by 240.
                                vlcControl.TakeSnapshot(_filePatch, uint.Parse((Config.Largura > 0 ? Config.Largura : 360).ToString()), uint.Parse((Config.Altura > 0 ? Config.Altura : 240).ToString()));
                            }
                            Thread.Sleep(250);
                            if (isCaptured)
                            {
                                break;
                            }
                        }

                        // If no snapshot was written this throws, the outer catch logs it, and the
                        // dictionary gets no image key.
                        Image img = System.Drawing.Image.FromFile(_filePatch);

                        // Only the presence of tamanhoOriginal counts, not its value; either it or
                        // Config.Original gives quality 100 instead of CompactImage.
                        byte[] arrayImage = (Config.Original || dictionary.ContainsKey("tamanhoOriginal")) ? ConversaoImagemHelper.GetArrayImage(img, 100L) : ConversaoImagemHelper.CompactImage(img);

                        dictionary["image"] = Convert.ToBase64String(arrayImage);

                        try
                        {
                            img.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Logger.Log("Lorrara.EVDERIX.Camera.Vlc.HttpWorker", "CapturaImagem", ex, EventLogEntryType.Error);
                        }
                    }
                    catch (Exception ex) {
                        Logger.Log("Lorrara.EVDERIX.Camera.Vlc.HttpWorker", "CapturaImagem", ex, EventLogEntryType.Error);
                    }
                }
                finally
                {
                    try
                    {
                        // Runs even after a failed capture; errors from stopping or disposing are
                        // logged, not thrown.
                        if (vlcControl.IsPlaying)
                        {
                            vlcControl.Stop();
                        }
                        vlcControl.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Lorrara.EVDERIX.Camera.Vlc.HttpWorker", "CapturaImagem", ex, EventLogEntryType.Error);
                    }
                }
            }
        }
        private void Initialize()
        {
            // VlcContext is static, so these startup options take effect only on the first capture
            // in the process.
            if (!VlcContext.IsInitialized)
            {
                // Ignore the vlcrc config file
                VlcContext.StartupOptions.IgnoreConfig = true;

                // Set the startup options
                VlcContext.StartupOptions.LogOptions.LogInFile = true;
                VlcContext.StartupOptions.LogOptions.ShowLoggerConsole =true;
                VlcContext.StartupOptions.LogOptions.Verbosity = global::Vlc.DotNet.Core.VlcLogVerbosities.Debug;

                VlcContext.Initialize();
            }
        }
        /// <summary>
        /// Fits an image larger than the box by fixing its longer side, using integer math: 600x800
        /// into 360x240 gives width 600*240/800 = 180, so 180x240. An image already within the box
        /// is thumbnailed at exactly nWidth by nHeight.
        /// </summary>
        public static Image Resize(Image img, int nWidth, int nHeight)
        {
            int width = img.Width;
            int height = img.Height;
            if (width > nWidth || height > nHeight)
            {
                if (width > height)
                {
                    nHeight = height * nWidth / width;
                }
                else
                {
                    nWidth = width * nHeight / height;
                }
            }
            return img.GetThumbnailImage(nWidth, nHeight, null, default(IntPtr));
        }
        /// <summary>
        /// Empty data leaves Config as it was. Each numeric field and the original flag has its own
        /// empty catch, so one failing extraction keeps that field's old value without stopping the
        /// rest. original is true only for the string 1.
        /// </summary>
        public override void setConfig(byte[] data)
        {
            if (data.Length > 0)
            {
                Config.Location = XMLTools.extractStringParam(data, "ip");
                try
                {
                    Config.Altura = XMLTools.extractIntParam(data, "altura");
                }
                catch
                {
                }

                try
                {
                    Config.Largura = XMLTools.extractIntParam(data, "largura");
                }
                catch
                {
                }

                try
                {
                    Config.Delay = XMLTools.extractIntParam(data, "tempo_espera");
                }
                catch
                {
                }

                try
                {
                    Config.Original = XMLTools.extractStringParam(data, "original") == "1";
                }
                catch { }
            }
        }
        /// <summary>
        /// Returns the keys setConfig reads, plus device_id from DeviceName, with original written
        /// as 1 or 0.
        /// </summary>
        public override byte[] getConfig()
        {
            Dictionary<string, string> retorno = new Dictionary<string, string>();

            retorno["device_id"] = this.DeviceName;
            retorno["ip"] = Config.Location;
            retorno["altura"] = Config.Altura.ToString();
            retorno["largura"] = Config.Largura.ToString();
            retorno["tempo_espera"] = Config.Delay.ToString();
            retorno["original"] = Config.Original?"1":"0";
            return XMLTools.createSuccessResponse(retorno);
        }
    }
}
