/*
 * Captures an image through another loaded module, saves it to a temporary file and runs an
 * external console program on it, returning that program's cleaned output under "placa". On a call
 * where no modules are listed, GetPlaca first scans the Lib folder for module DLLs, then calls
 * CAPTURAR_IMAGEM on the requested module. GetLocationSmartConsole finds the console program next
 * to this assembly. The temporary file always has the same name, so it is deleted before the
 * capture and again in the finally block, whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Linq;
using System.Threading;
using Lorrara.EVDERIX;
using Lorrara.EVDERIX.Lib;
using System.Drawing;

namespace Lorrara.EVDERIX.OCR.CalteLixLib
{
    public class SmartWorker : IHRFDevice
    {
        /// <summary>
        /// File name of the external program; GetLocationSmartConsole resolves it against the
        /// folder of this assembly.
        /// </summary>
        public const string SMART_CONSOLE_APP = "CalteLixConsole.exe";


        public override void setConfig(byte[] data)
        {
            
        }

        /// <summary>
        /// Reports only the device name, under the key device_id.
        /// </summary>
        public override byte[] getConfig()
        {
            return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "device_id", this.DeviceName } });
        }

        public void GetPlaca(byte[] data, IDictionary<string, string> parameters)
        {
            string imagePath = Path.Combine(Path.GetTempPath(), "imgTemp.jpeg");
            StringBuilder outputBuilder = new StringBuilder();

            try
            {
                if (System.IO.File.Exists(imagePath))
                {
                    System.IO.File.Delete(imagePath);
                }

                string moduleId = XMLTools.extractStringParam(data, "moduleID");
                string deviceId = XMLTools.extractStringParam(data, "deviceID");

                // Both ids are required; if either is missing or empty, the call stops before any
                // module scan or image capture.
                if (string.IsNullOrEmpty(moduleId) || string.IsNullOrEmpty(deviceId))
                {
                    throw new Exception("Parâmetros de câmera OCR não encontrados");
                }

                // --- Instância o gerenciador de modulo, onde é possivel comunicar com a interface das DLLs implementadas
                if (!ModuleFactory.GetInstance().ListModules.Any())
                {
                    // The scan runs only while no module is registered, so later calls reuse the
                    // modules found by the first one.
                    ModuleFactory.GetInstance().Scan(Directory.GetFiles("Lib\\\\", "*.dll"));
                }

                //Executando o método que realiza a captura da imagem original
                Dictionary<string, string> resultado = ModuleFactory.GetInstance().Execute(moduleId, "CAPTURAR_IMAGEM", XMLTools.GetParamXml(new Dictionary<string, string>() { { "device_id", deviceId }, { "tamanhoOriginal", "true" } })).GetResults();

                // The capture module must return the picture as base64 under "image"; without it
                // the call fails with a message naming the device.
                if (!resultado.ContainsKey("image"))
                {
                    throw new Exception(string.Format("Falha ao capturar imagem da camera {0}.", deviceId));
                }

                //Salva o arquivo em disco
                using (MemoryStream mstream = new MemoryStream(Convert.FromBase64String(resultado["image"])))
                {
                    // The decoded bytes are loaded as an Image and saved again to the temp path
                    // that is passed to the console program.
                    Image image = Image.FromStream(mstream);
                    image.Save(imagePath);
                    image.Dispose();
                }

                if (!File.Exists(GetLocationSmartConsole()))
                {
                    throw new Exception(string.Format("Programa não encontrado, verifique: {0}", GetLocationSmartConsole()));
                }

                // The image path is quoted so that a temp folder containing spaces stays a single
                // argument; standard output is redirected so it can be collected.
                Process consoleProcess = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = GetLocationSmartConsole(),
                        Arguments = "\"" + imagePath + "\"",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,

                    }
                };


                // Output lines arrive on another thread, so appends are locked. Lines are joined
                // with no separator, and the null that marks end of stream adds nothing.
                consoleProcess.OutputDataReceived += (sender, e) =>
                {
                    lock (outputBuilder)
                    {
                        outputBuilder.Append(e.Data);
                    }
                };

                consoleProcess.Start();
                consoleProcess.BeginOutputReadLine();
                // WaitForExit(int) returns true once the process exits; the parameterless call
                // then also waits until the redirected output has been fully read, so late lines
                // are not lost.
                if (consoleProcess.WaitForExit(10_000)) // Timeout de 10s
                {
                    consoleProcess.WaitForExit();
                }
                // After a timeout the program is killed. Any error from Kill, such as the process
                // exiting in the meantime, is ignored, and the output received so far is still
                // checked.
                if (!consoleProcess.HasExited)
                {
                    try { consoleProcess.Kill(); } catch { }
                }

                // Output containing ERROR anywhere is thrown as is, as the exception message.
                if (outputBuilder.ToString().Contains("ERROR"))
                {
                    throw new Exception(outputBuilder.ToString());
                }

                // Empty output is treated as the program failing to start.
                if (outputBuilder.ToString().Length == 0)
                {
                    throw new Exception("Problema na inicialização da aplicação leitura CalteLix, certifique-se que o pendrive de validação da DLL está inserido no computador com o EVDERIX em execução.");
                }

                // Example: output "PLACA: AB 12" becomes "AB12". Add throws if the dictionary
                // already holds "placa".
                parameters.Add("placa", outputBuilder.ToString().Replace("PLACA:", "").Replace(" ", ""));
                System.IO.File.Delete(imagePath);
            }
            finally
            {
                // Runs on both success and failure, so the temp image is also removed when an
                // exception is thrown.
                if (System.IO.File.Exists(imagePath))
                {
                    System.IO.File.Delete(imagePath);
                }
            }
        }

        public static string GetLocationSmartConsole()
        {
            // Uses the folder of the assembly that contains SmartWorker, not the working directory
            // of the process.
            return Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(SmartWorker)).Location), SMART_CONSOLE_APP);
        }

    }//Class Smart Worker

    public class Config
    {
        public string Ip { get; set; }
    }

}
