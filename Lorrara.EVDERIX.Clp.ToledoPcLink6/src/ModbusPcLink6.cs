/*
 * Owns the link to one PcLink controller and the gate and sensor devices that share it. init scans
 * the assembly for concrete IPcLink6 types, creates one of each and registers it by name; EXECUTE
 * then reaches them through execute. Reads and writes run an external console program with the ip
 * and protocol version as arguments and parse the integer it prints. An input read returns the
 * whole 8-bit port, cached for 250 ms under a lock so devices polled close together share one
 * console run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6
{
    public class ModbusPcLink6 : IHRFDevice
    {
        /// <summary>
        /// Key StartupClient passes to the device factory.
        /// </summary>
        public static readonly string InstanceName = "CLPToledoPcLink6";
        public int Status { get; set; }

        public Config Config = new Config();

        /// <summary>
        /// Last port value read, shared by every device and guarded by LOCK_STATUS; -1 is the
        /// console's failure value.
        /// </summary>
        private int _retorno;
        private const string LOCK_STATUS = "status";
        /// <summary>
        /// Time of the last value other than -1; MinValue forces the next read to run the console.
        /// </summary>
        private DateTime _lastRetorno = DateTime.MinValue;

        public override void init()
        {
            base.init();

            // Each concrete IPcLink6 type needs a public parameterless constructor for
            // Activator.CreateInstance, and its GetDeviceName becomes the Devices key, so a
            // duplicate name replaces the earlier entry.
            foreach (Type type in Assembly.GetAssembly(typeof(ModbusPcLink6)).GetTypes())
                if (type.GetInterface(typeof(IPcLink6).FullName) != null && !type.IsAbstract)
                {
                    IPcLink6 disp = Activator.CreateInstance(type) as IPcLink6;
                    if (disp is IHRFDevice)
                    {
                        disp.SetModbus(this);
                        IHRFDevice evderixDispositivo = (IHRFDevice) disp;
                        evderixDispositivo.DeviceName = disp.GetDeviceName();
                        base.Devices[disp.GetDeviceName()] = evderixDispositivo;
                    }
                }
        }

        public override void setConfig(byte[] data)
        {
            // Empty data leaves the configuration unchanged.
            if (data.Length == 0)
                return;

            this.Config.Ip = XMLTools.extractStringParam(data, "ip");
            
            // The cast keeps only the low 16 bits, so 65538 would become port 2.
            this.Config.Porta = (ushort) XMLTools.extractIntParam(data, "porta");

            // Only 7 is taken; any other value, including 6, keeps the current version.
            if (XMLTools.extractIntParam(data, "versaoPcLink") == 7)
                this.Config.VersaoPcLink = XMLTools.extractIntParam(data, "versaoPcLink");
        }

        public override byte[] getConfig()

        {
            Dictionary<String, string> hash = new Dictionary<String, string>();
            hash["device_id"] = DeviceName;
            hash["ip"] = Config.Ip;
            hash["porta"] = Convert.ToString(Config.Porta);
            hash["versaoPcLink"] = Convert.ToString(Config.VersaoPcLink);
            
            return XMLTools.createSuccessResponse(hash);
        }

        /// <summary>
        /// Runs a public method by name, but only one marked EVDERIXCommand, so arbitrary public
        /// members can't be called.
        /// </summary>
        internal IDictionary<string, string> execute(string deviceId, string action, IDictionary<string, string> prms)
        {
            // With empty prms the method is invoked with no arguments; otherwise prms is its
            // single argument, so the command's signature must match.
            object[] args = new object[0];
            if (prms.Count > 0)
                args = new object[] { prms };

            IHRFDevice iEVDERIXDevice = Devices[deviceId];
            // These flags also find inherited public methods such as statusCancela; an overloaded
            // name makes GetMethod throw AmbiguousMatchException.
            MethodInfo method = iEVDERIXDevice.GetType().GetMethod(action, BindingFlags.Public | BindingFlags.Instance);
            if (method == null || !method.IsDefined(typeof(EVDERIXCommandAttribute), true))
                throw new MissingMethodException(iEVDERIXDevice.GetType().Name, action);

            return (IDictionary<string, string>)method.Invoke(iEVDERIXDevice, args);
        }

        public StatusSensor GetStatus(int position)
        {
            var retStatus = GetStatusInternal(position);
            WriteLog(String.Format("status {0} position {1} satus {2}", Config.Ip, position, retStatus));
            return retStatus;
        }

        private StatusSensor GetStatusInternal(int position, int tentativas = 0)
        {
            lock (LOCK_STATUS)
            {
                // A new read runs when none has succeeded yet, when the cached value is older than
                // 250 ms, or on any retry; Sensor0 and Sensor1 polled 100 ms apart share one
                // console run.
                if (_lastRetorno == DateTime.MinValue || DateTime.Now.Subtract(_lastRetorno).TotalMilliseconds > 250 || tentativas > 0)
                {
                    Conectar();
                    WriteLog(String.Format("start DIO_InPort({0})", Config.Ip));
                    // Output that isn't an integer makes Convert.ToInt32 throw, and the exception
                    // leaves the lock.
                    _retorno = InPort(Config.Ip, Config.VersaoPcLink);
                    WriteLog(String.Format("end DIO_InPort({1}) -> result: {0}", _retorno, Config.Ip));
                }

                // A -1 is retried after 250 ms through the reentrant lock; attempts 0, 1 and 2
                // each run the console, and a third -1 throws.
                if (_retorno == -1)
                {
                    WriteLog(String.Format("ERRO status {0} position {1} satus {2} tentativa {3}", Config.Ip, position, _retorno, tentativas));
                    if (tentativas >= 2)
                        throw new Exception("falha ao enviar comando, PcLink retornou -1");

                    Thread.Sleep(250);
                    return GetStatusInternal(position, ++tentativas);
                }

                _lastRetorno = DateTime.Now;

                // The mask doubles per position: position 3 walks 1, 2, 4, 8, and a port value of
                // 10 (binary 1010) gives PRESENTE for 3 and AUSENTE for 2.
                int mask = 1;
                for (int i = 0; i < 8; i++)
                {
                    if (i == position)
                        return (((_retorno & mask) > 0) ? StatusSensor.PRESENTE : StatusSensor.AUSENTE);

                    mask *= 2;
                }
            }

            // Reached only for positions outside 0 to 7, which report AUSENTE.
            return StatusSensor.AUSENTE;
        }

        private string SendPcLinkCommand(String argumentos)
        {
            StringBuilder final_result = new StringBuilder();
            // Runs the console found beside this assembly, capturing standard output line by line
            // without a shell or window.
            Process process = new Process
            {
                StartInfo =
                {
                    FileName = GetLocationConsole(),
                    Arguments = argumentos,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    
                }
            };
            process.OutputDataReceived += (sender, e) =>
            {
                lock(final_result)
                {
                    // The handler runs on another thread; e.Data is null at end of stream, and
                    // appending null adds nothing.
                    final_result.Append(e.Data);
                }
            };

            process.Start();
            process.BeginOutputReadLine();
            // A 10 s limit; a process still running is killed and any partial output is used.
            // Once exited, the wait without a limit also waits for the end of the redirected output.
            if (process.WaitForExit(10000))
                process.WaitForExit();

            if (!process.HasExited)
            {
                try
                {
                    process.Kill();
                }
                catch
                {
                }
            }

            // Output containing ERROR anywhere becomes the exception message; empty output is
            // reported as the console failing to start.
            if (final_result.ToString().Contains("ERROR"))
            {
                throw new Exception(final_result.ToString());
            }

            if (final_result.ToString().Length == 0)
            {
                throw new Exception("Problema na inicialização da aplicação leitura PcLink6, certifique-se que o arquivo se encontra em: " + GetLocationConsole());
            }

            return final_result.ToString();
        }

        /// <summary>
        /// Drops embedded quotes and trailing backslashes so the ip stays one quoted argument; null
        /// becomes an empty quoted string, and host\ becomes "host".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + (value ?? String.Empty).Replace("\"", String.Empty).TrimEnd('\\') + "\"";
        }

        private int InPort(String ip, int versaoPcLink)
        {
            // Command line shape: I "ip" version, for example I "host" 6; the printed integer is
            // the port bitmask.
            return Convert.ToInt32(SendPcLinkCommand(String.Format("{0} {1} {2}", "I", QuoteArgument(ip), versaoPcLink)));
        }

        private int OutBit(String ip, int saida, int estado, int versaoPcLink)
        {
            // Command line shape: O "ip" output state version; DIO_OutBit(1, 1) on version 6 gives
            // O "host" 1 1 6.
            return Convert.ToInt32(SendPcLinkCommand(String.Format("{0} {1} {2} {3} {4}", "O", QuoteArgument(ip), saida, estado, versaoPcLink)));
        }


        /// <summary>
        /// The day and hour fill the pattern, so a new file starts each hour; the constant also
        /// serves as the lock object.
        /// </summary>
        public const string NM_FILE_DATE = "EVDERIX_Clp_ToledoPcLink_{0}.txt";
        /// <summary>
        /// Logging is active only while a file with this name exists in the current directory.
        /// </summary>
        public const string NM_FILE_LOG = "log";

        private static string _pcLinkConsole;
        private const string CONSOLE_APP = "PcLinkConsole.exe";
        
        public static string GetLocationConsole()
        {
            // Resolved once into a static field: the assembly's directory joined with
            // PcLinkConsole.exe.
            if (string.IsNullOrEmpty(_pcLinkConsole))
                _pcLinkConsole = Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(ModbusPcLink6)).Location), CONSOLE_APP);

            return _pcLinkConsole;
        }

        private void Conectar()
        {
        }

        /// <summary>
        /// Sets output saida to i through the console and returns its printed integer; the gate
        /// classes pulse by calling this with 1, then 0.
        /// </summary>
        public int DIO_OutBit(int saida, int i)
        {
            Conectar();
            WriteLog(String.Format("start DIO_OutBit({0}, {1}, {2})", Config.Ip, saida, i));
            var result = OutBit(Config.Ip, saida, i, Config.VersaoPcLink);
            WriteLog(String.Format("end DIO_OutBit({0}, {1}, {2}) -> result: {3}", Config.Ip, saida, i, result));
            return result;
        }

        public static void WriteLog(string strLogText)
        {
            if(!File.Exists(NM_FILE_LOG))
            {
                return;
            }

            lock (NM_FILE_DATE)
            {
                string nmFile = String.Format(NM_FILE_DATE, DateTime.Now.ToString("ddMMyyyy-HH"));
                // Creates the file when missing, appends otherwise, and closes it per call, so
                // each entry is a timestamp, the text and a blank line.
                StreamWriter log = !File.Exists(nmFile) ? new StreamWriter(nmFile) : File.AppendText(nmFile);
                log.WriteLine(DateTime.Now);
                log.WriteLine(strLogText);
                log.WriteLine();
                log.Close();
            }
        }
    }
}
