/*
 * Drives an RFID reader through native PClink7.dll calls and exposes its configuration, properties
 * and tag reads to the action classes. setConfig and getConfig move Config values to and from XML
 * parameters. GetTag runs GetTagSync on a BackgroundWorker and polls until it finishes. GetTagSync
 * initializes the library through Conectar, then on each attempt opens a channel for Config.Ip,
 * binds it to Config.Porta, waits, selects and updates it, and reads the tag text. Desconectar
 * releases the channel in the finally block after every attempt.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

namespace Lorrara.EVDERIX.RFID.ToledoPcLink7
{
    public class IpReader : IHRFDevice
    {
        /// <summary>
        /// WInicializa and Seta_Porta_Canal results are compared against this code, while
        /// Select_Canal and Update_Canal results are checked against zero instead.
        /// </summary>
        private const int RetornoSucesso = 1;
        public Config Config { get; set; } = new Config();

        /// <summary>
        /// Holds the result of the WInicializa call. Once it has a value, Conectar returns
        /// immediately.
        /// </summary>
        private int? _retornoInit;
        /// <summary>
        /// Channel handle returned by WMarkTrace for the current attempt. Desconectar resets it to
        /// null.
        /// </summary>
        private int? _canal;


        [DllImport("PClink7.dll")]
        private static extern int WMarkTraceSerial(int Canal);

        [DllImport("PClink7.dll")]
        private static extern int Select_Canal(int Canal);

        [DllImport("PClink7.dll")]
        private static extern int Seta_Porta_Canal(int Canal, int Porta);

        [DllImport("PClink7.dll")]
        private static extern void Close_Canal(int Canal);

        [DllImport("PClink7.dll")]
        private static extern void Deleta_Canal(int Canal);

        [DllImport("PClink7.dll")]
        private static extern int Update_Canal(int Canal);

        [DllImport("PClink7.dll")]
        private static extern IntPtr Tag_Canal(int Canal);

        [DllImport("PClink7.dll")]
        private static extern int Seta_Ip(string IPStr);

        [DllImport("PClink7.dll")]
        private static extern int WMarkTrace(int Ip, string Canal);

        [DllImport("PClink7.dll")]
        private static extern int SendSetOutGreenPort(int Canal);

        [DllImport("PClink7.dll")]
        private static extern int SendSetOutRedPort(int Canal);

        [DllImport("PClink7.dll", SetLastError = true)]
        public static extern int WInicializa(int TipoCom, int Porta, int PortaServer, string EnderecoIPServidor, string ChaveCripto);

        public override void setConfig(byte[] data)
        {
            // Empty data leaves the current Config unchanged.
            if (data.Length == 0)
                return;

            Config.Ip = XMLTools.extractStringParam(data, "ip");
            Config.Porta = XMLTools.extractIntParam(data, "porta");
            Config.IpLmp = XMLTools.extractStringParam(data, "ip_lmp");
            // Only a positive wait replaces the stored one, so 0 or a negative value keeps the
            // previous wait, which is 1000 ms by default.
            int tempoEsperaMs = XMLTools.extractIntParam(data, "tempo_espera_ms");
            if (tempoEsperaMs > 0)
                Config.TempoEsperaMs = tempoEsperaMs;
        }

        public override byte[] getConfig()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // The keys match those read by setConfig, plus device_id taken from the device name.
            parameters.Add("device_id", this.DeviceName);
            parameters.Add("ip", Config.Ip);
            parameters.Add("porta", Config.Porta.ToString());
            parameters.Add("ip_lmp", Config.IpLmp);
            parameters.Add("tempo_espera_ms", Config.TempoEsperaMs.ToString());

            return XMLTools.createSuccessResponse(parameters);
        }

        public void GetPropriedades(IDictionary<string, string> parameters)
        {
            // The caller's dictionary is cleared first, so earlier entries are dropped. leitura
            // and timeout are added with null values.
            parameters.Clear();
            parameters.Add("leitura", null);
            parameters.Add("timeout", null);
            parameters.Add("reset", "0");
        }

        public byte[] SetTag(IDictionary<string, string> dictionary)
        {
            return XMLTools.createErrorResponse("Não implementado");
        }

        /// <summary>
        /// Blocks the caller while GetTagSync fills the dictionary on a worker thread, checking
        /// once a second for up to 59 seconds.
        /// </summary>
        public void GetTag(IDictionary<string, string> dictionary)
        {
            using (BackgroundWorker bgw = new BackgroundWorker())
            {
                bgw.WorkerSupportsCancellation = true;

                bool finalizado = false;
                Exception erro = null;

                bgw.DoWork += (s, e) => GetTagSync(e.Argument as IDictionary<string, string>);
                bgw.RunWorkerCompleted += (s, e) => { finalizado = true; erro = e.Error; };

                bgw.RunWorkerAsync((object)dictionary);

                // Example: a read that finishes after 2.5 s is seen on the check that follows the
                // third sleep, at about 3 s.
                for (int i = 0; i < 59; i++)
                {
                    if (finalizado)
                        break;
                    Thread.Sleep(1000);
                }

                // If the worker is still running after the wait, cancellation is requested and the
                // method returns without an error, leaving the dictionary as the worker has filled
                // it so far.
                if (!finalizado)
                    bgw.CancelAsync();

                // An error is seen only if the worker finished within the wait. The original
                // exception is kept as the inner exception.
                if (erro != null)
                    throw new Exception(erro.Message, erro);
            }
        }


        /// <summary>
        /// Makes up to three attempts, stops at the first non-empty tag text, and adds that text
        /// under placa_cavalo.
        /// </summary>
        private void GetTagSync(IDictionary<string, string> dictionary)
        {
            int tentativa = 0;
            string placa = string.Empty;

            // Conectar is called outside the retry loop, so an initialization failure propagates
            // at once without any retries.
            Conectar();

            // Example: if Update_Canal returns nonzero on all three attempts, no exception is
            // thrown, the loop ends with placa empty, and nothing is added.
            while (tentativa < 3 && string.IsNullOrEmpty(placa))
            {
                try
                {
                    int ip = Seta_Ip(this.Config.Ip);
                    _canal = WMarkTrace(ip, "A");

                    // A negative channel value is treated as a connection failure for Config.Ip.
                    if (_canal < 0)
                        throw new Exception($"Erro de conexão com o leitor no IP {Config.Ip}, canal retornado pela função WMarkTrace() do PCLink7: {_canal}");

                    int retornoPorta = Seta_Porta_Canal(_canal.Value, Config.Porta);
                    if (retornoPorta != RetornoSucesso)
                        throw new Exception($"Erro na chamada de Seta_Porta_Canal(), retorno PCLink7: {GetDsRetornoPorta(retornoPorta)}");

                    // Waits Config.TempoEsperaMs between binding the port and selecting the
                    // channel.
                    Thread.Sleep(Config.TempoEsperaMs);

                    int retornoSelect = Select_Canal(_canal.Value);

                    if (retornoSelect == 0)
                        throw new Exception($"Erro na chamada de Select_Canal(), retorno PCLink7: {retornoSelect}");

                    // Tag text is read only when Update_Canal returns zero. Otherwise placa stays
                    // empty and the loop tries again.
                    if (Update_Canal(_canal.Value) == 0)
                        placa = Marshal.PtrToStringAnsi(Tag_Canal(_canal.Value));
                }
                catch (Exception ex)
                {
                    // Failures on attempts 0 and 1 are logged and retried. A failure on attempt 2
                    // is rethrown.
                    if (tentativa < 2)
                        Logger.Log("RFID.ToledoPcLink7.IpReader", "GetTag", ex, System.Diagnostics.EventLogEntryType.Error);
                    else
                        throw; // Relança a exceção na última tentativa
                }
                finally
                {
                    tentativa++;
                    Desconectar();
                }
            }

            if (!string.IsNullOrEmpty(placa))
                dictionary.Add("placa_cavalo", placa);
        }


        public void Conectar()
        {
            if (_retornoInit.HasValue)
                return;

            _retornoInit = WInicializa(0, 9091, 4000, this.Config.IpLmp, "0000");

            if (!(_retornoInit == RetornoSucesso))
                throw new Exception($"Erro de validação de licença ou conexão com o LMP, retorno PCLink7: {_retornoInit}");

            // Waits Config.TempoEsperaMs after a successful initialization, before any channel is
            // opened.
            Thread.Sleep(Config.TempoEsperaMs);
        }

        public void Desconectar()
        {
            // With no channel open there is nothing to release.
            if (!_canal.HasValue)
                return;

            try
            {
                Close_Canal(_canal.Value);
                Deleta_Canal(_canal.Value);
            }
            catch (Exception ex)
            {
                // Errors from closing the channel are logged and not rethrown.
                Logger.Log("RFID.ToledoPcLink7.IpReader", "Desconectar", ex, System.Diagnostics.EventLogEntryType.Error);
            }

            // _canal is cleared even when closing failed, so the next attempt starts without a
            // channel.
            _canal = null;
        }

        /// <summary>
        /// Code 0 reports the configured port and code 2 reports the current channel. Any other
        /// code, such as 3, is shown as the bare number.
        /// </summary>
        private string GetDsRetornoPorta(int retornoPorta)
        {
            switch (retornoPorta)
            {
                case 0: return $"Porta não existe {Config.Porta}\n";
                case 2: return $"Canal não existe {_canal}\n";
                default: return retornoPorta.ToString();
            }
        }
    }

    public class Config
    {
        public string Ip { get; set; } = "127.0.0.1";
        public int Porta { get; set; } = 100;
        public string IpLmp { get; set; } = "127.0.0.1";
        public int TempoEsperaMs { get; set; } = 1000;
    }
}
