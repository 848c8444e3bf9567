/*
 * Drives a Saturno GPIO controller over TCP and acts as the parent device for its sensors. init
 * creates each non-abstract ISaturnoGPIO type in this assembly, hands it this object and registers
 * it in Devices under its name. A sensor query runs BusConnect, then ConsultaStatusSensor, then
 * BusDisconnect, and all three share the client, stream and reader fields, so ConsultaStatusSensor
 * needs an open connection first. setConfig and getConfig carry the address, port and inversion
 * flag as XML parameters, and execute dispatches named commands to registered devices by
 * reflection.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO
{
    public class ModbusSaturnoGPIO : IHRFDevice
    {
        /// <summary>
        /// Milliseconds, applied as the stream write timeout in BusConnect.
        /// </summary>
        private const int TIMEOUT_CONEXAO = 3000;
        /// <summary>
        /// Milliseconds a read of the sensor reply may block before the stream gives up.
        /// </summary>
        private const int TIMEOUT_READ = 5000;
        public const int TOTAL_MILISEGUNDOS_STATUS = 1000;

        /// <summary>
        /// Config id under which StartupClient requests this device from the factory.
        /// </summary>
        public static readonly string InstanceName = "CLPSaturnoGPIO";

        /// <summary>
        /// Fixed 12-byte request that is written unchanged for every sensor query. One reply
        /// carries the bits of all sensors, and the requested sensor is picked out afterwards.
        /// </summary>
        private readonly byte[] COMMAND_STATUS_SENSORES = new[] { (byte)0x00, (byte)0x04, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x06, (byte)0x01, (byte)0x01, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x06 };

        /// <summary>
        /// Connection state shared by BusConnect, ConsultaStatusSensor and BusDisconnect. While
        /// _tcpClient is null, Status reports no connection.
        /// </summary>
        private TcpClient _tcpClient;
        private StreamReader _sr;
        private Stream _s;

        /// <summary>
        /// Filled by setConfig. Its Ip and Porta are read each time BusConnect opens a new
        /// connection.
        /// </summary>
        public readonly Config Config = new Config();

        public override void init()
        {
            base.init();
            // Reflection finds every type in this assembly that implements ISaturnoGPIO. Activator
            // then needs a public parameterless constructor on each non-abstract one.
            var types = Assembly.GetAssembly(typeof(ModbusSaturnoGPIO)).GetTypes().Where(x => x.GetInterface(typeof(ISaturnoGPIO).FullName) != null);
            foreach (var type in types)
            {
                if (!type.IsAbstract)
                {
                    ISaturnoGPIO instance = Activator.CreateInstance(type) as ISaturnoGPIO;
                    // Only instances that are also IHRFDevice are wired to this bus and stored.
                    // They are keyed by GetDeviceName(), so two types with the same name leave
                    // only the last one created.
                    if (instance is IHRFDevice)
                    {
                        instance.SetModbus(this);
                        IHRFDevice evderixDevice = (IHRFDevice)instance;
                        evderixDevice.DeviceName = instance.GetDeviceName();
                        Devices[instance.GetDeviceName()] = evderixDevice;
                    }
                }
            }
        }

        private DateTime _lastDate = DateTime.MinValue;

        public override void setConfig(byte[] data)
        {
            //Validação para não carregar caso a config não esteja preenchida
            if (data.Length == 0) return;

            Config.Ip = XMLTools.extractStringParam(data, "ip");
            Config.Porta = (UInt16)XMLTools.extractIntParam(data, "porta");
            // Only 0 or 1 is accepted. Ip and Porta are already overwritten when an invalid value
            // throws, so a rejected call still changes them.
            int inverter_sinal_sensor = XMLTools.extractIntParam(data, "inverter_sinal_sensor");
            if (inverter_sinal_sensor == 1)
            {
                Config.InverterSinalSensor = true;
            }
            else if (inverter_sinal_sensor == 0)
            {
                Config.InverterSinalSensor = false;
            }
            else
            {
                throw new Exception("Valor inválido para o parâmetro inverter sinal sensor! Deve ser 0 (false) ou 1 (true).");
            }
        }

        public override byte[] getConfig()
        {
            // Lista de retorno
            Dictionary<string, string> prms = new Dictionary<string, string>();

            // Busca as configurações do driver
            prms["device_id"] = DeviceName;
            prms["ip"] = Config.Ip;
            prms["porta"] = Convert.ToString(Config.Porta);
            // The flag is written as "0" or "1", the same values setConfig accepts.
            prms["inverter_sinal_sensor"] = Convert.ToString(Convert.ToInt32(Config.InverterSinalSensor));

            // Configurações
            return XMLTools.createSuccessResponse(prms);
        }

        public virtual void BusConnect()
        {
            // When Status reports no live connection, a new client, stream and reader are built
            // from Config, and the 100 ms pause follows the connect before any command is written.
            if (!Status)
            {
                _tcpClient = new TcpClient(Config.Ip, Config.Porta);
                _s = _tcpClient.GetStream();
                _sr = new StreamReader(_s);
                _s.WriteTimeout = TIMEOUT_CONEXAO;
                _sr.BaseStream.ReadTimeout = TIMEOUT_READ;
                Thread.Sleep(100);
            }
            else
            {
                // When the connection is reused, dropping the reader's buffered characters keeps
                // leftovers of an earlier reply from being read as the next one.
                _sr.DiscardBufferedData();
            }
        }
        
        public void BusDisconnect()
        {
            // Locks on this instance. The reader is closed first, which also closes the stream
            // beneath it, and errors on close are ignored.
            lock (this)
            {
                if (_sr != null)
                {
                    try
                    {
                        _sr.Close();
                    }
                    catch { }
                }
                if (_tcpClient == null)
                    return;

                if (_tcpClient.Connected)
                    _tcpClient.Close();
                // Clearing the client makes Status false, so the next BusConnect opens a fresh
                // connection.
                _tcpClient = null;
            }
        }

        public bool Status
        {
            get
            {
                // Connected reflects the last socket operation, so a peer that has dropped can
                // still read as true until I/O fails.
                return (_tcpClient != null) && _tcpClient.Connected;
            }
        }

        //Metodo que faz todo o processo de comandar o CLP
        public SensorSaturnoGPIO.StatusSensor ConsultaStatusSensor(int sensor)
        {
            // Needs BusConnect to have set _s and _sr first. The sensor index must be 0 to 5,
            // because it indexes a six-element array.
            byte[] command = COMMAND_STATUS_SENSORES;
            _s.Write(command, 0, command.Length);
            var resposta = new char[10];
            // ReadBlock waits for up to 10 characters. Getting fewer means the stream ended early,
            // and the result is INDEFINIDO.
            int lidos = _sr.ReadBlock(resposta, 0, 10);
            if (lidos < 10) return SensorSaturnoGPIO.StatusSensor.INDEFINIDO;
            string respostaEmSring = string.Empty;

            // Each character code is written as two hex digits and then parsed back; for example,
            // code 0x05 becomes "05" and then byte 5.
            for (int i = 0; i != resposta.Length; i++)
            {
                var hex = ((int)resposta[i]).ToString("X2");
                respostaEmSring += hex;
            }

            var respBytes = HexString2Bytes(respostaEmSring);
            if (respBytes != null && respBytes.Length >= 10)
            {
                RegistraLog("ConsultaStatusCancela", respBytes);
                // BitArray puts the least significant bit first. If reply byte 9 is 0x05, bits 0
                // and 2 are set, so without inversion Sensor_0 and Sensor_2 read PRESENTE and the
                // rest read AUSENTE.
                bool[] status = GetBitArrayByByte(respBytes[9]);
                bool[] sensores = new bool[6];
                Array.Copy(status, sensores, 6);

                // InverterSinalSensor flips the mapping, so with the same 0x05 Sensor_0 would read
                // AUSENTE.
                if (!Config.InverterSinalSensor)
                {
                    return sensores[sensor] == false ? SensorSaturnoGPIO.StatusSensor.AUSENTE : SensorSaturnoGPIO.StatusSensor.PRESENTE;
                }
                else
                {
                    return sensores[sensor] == false ? SensorSaturnoGPIO.StatusSensor.PRESENTE : SensorSaturnoGPIO.StatusSensor.AUSENTE;
                }
            }
            return SensorSaturnoGPIO.StatusSensor.INDEFINIDO;
        }

        /// <summary>
        /// Only methods marked EVDERIXCommand can be called this way; anything else is rejected.
        /// </summary>
        internal IDictionary<string, string> execute(string deviceId, string action, IDictionary<string, string> prms)
        {
            // Executa a chamada
            object[] args = new Object[] { };
            // An empty parameter map calls the method with no arguments; otherwise the whole map
            // is its single argument. ActionExecute always passes a new empty map.
            if (prms.Count > 0)
            {
                args = new Object[] { prms };
            }

            // An unknown deviceId throws from the dictionary lookup. The action must be the exact
            // public method name, for example "statusSensor" on "Sensor_2".
            IHRFDevice device = Devices[deviceId];
            MethodInfo method = device.GetType().GetMethod(action);
            if (method == null || !method.IsDefined(typeof(EVDERIXCommandAttribute), true))
            {
                throw new ArgumentException("Operação inválida para o dispositivo: " + action);
            }
            // The command's return value is cast to a string map, and that map becomes the EXECUTE
            // response.
            return (IDictionary<string, string>)method.Invoke(device, args);
        }

        /// <summary>
        /// Returns null for null input, an odd length or a pair that is not hex; for example,
        /// "0A1F" gives {0x0A, 0x1F}.
        /// </summary>
        private byte[] HexString2Bytes(string hexString)
        {
            if (hexString == null) return null;
            int length = hexString.Length;
            if (length % 2 == 1) return null;
            int ai = length / 2;
            byte[] b = new byte[ai];
            try
            {
                for (int i = 0; i != ai; i++)
                {
                    b[i] = (byte)int.Parse(hexString.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
                }
            }
            catch
            {
                return null;
            }
            return b;
        }

        //Metodo para converter Bits em Byte
        private byte GetByteByBitsCommand(string[] command)
        {
            bool[] bits = new bool[command.Length];
            for (int i = 0; i < command.Length; i++)
            {
                bits[i] = (command[i] == "1");
            }
            return ConvertBitArrayToByte(bits);
        }

        /// <summary>
        /// Response a byte containing the bits contained in the parameter.
        /// </summary>
        /// <param name="bits">Bits do byte</param>
        /// <returns>A new Byte</returns>
        private byte ConvertBitArrayToByte(bool[] bits)
        {
            if (bits.Length != 8)
                throw new System.ArgumentException("Não é possivel criar o byte com mais 8 Bits ou menos!");

            byte[] buffer = new byte[1];
            BitArray ba = new BitArray(new BitArray(bits).Cast<bool>().Reverse().ToArray());
            ba.CopyTo(buffer, 0);
            return buffer[0];
        }

        //Metodo para converter byte em Bit
        private bool[] GetBitArrayByByte(byte b)
        {
            BitArray bits = new BitArray(new[] { b });
            bool[] newBits = new bool[bits.Length];
            bits.CopyTo(newBits, 0);
            return newBits;
        }

        /// <summary>
        /// Writes each byte as a decimal number followed by a space, after the tipoLog label; for
        /// example, {1, 10} logs "tipoLog: 1 10 ".
        /// </summary>
        private void RegistraLog(string tipoLog, byte[] resp)
        {
            string textoLog = string.Empty;

            foreach (var response in resp)
            {
                textoLog += response + " ";
            }

            Logger.Log($"{tipoLog}: {textoLog}", EventLogEntryType.Information);
        }

    }
}
