using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;

using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Pic40B
{

	[EVDERIXDeviceTypeAttribute(DeviceType = "CANCELA")]
	public class Cancela : CapitalStatus
	{
		/// <summary>
		/// Character index in the status reply read for this barrier.
		/// </summary>
		public const int POS_INICIAL = 6;

		public const string STATUS_ABERTO = "SM51a";
		public const string STATUS_FECHADO = "SM50a";

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> abrirCancela()
		{
			var result = Abrir();
			ModuleHelper.GetStatus(ModbusIp.Devices, result);

			return result;
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> fecharCancela()
		{
			var result = Fechar();
			ModuleHelper.GetStatus(ModbusIp.Devices, result);

			return result;
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> statusCancela()
		{
			return GetStatusResult();
		}

		public override int GetPosition()
		{
			return POS_INICIAL;
		}

		public override string GetCharFechado()
		{
			return STATUS_FECHADO;
		}

		public override string GetCharAberto()
		{
			return STATUS_ABERTO;
		}

		public override string GetDeviceName()
		{
			return "Cancela1";
		}

	}

	[EVDERIXDeviceTypeAttribute(DeviceType = "CANCELA")]
	public class Cancela2 : CapitalStatus
	{
		public const int POS_INICIAL = 7;

		public const string STATUS_ABERTO = "SM61a";
		public const string STATUS_FECHADO = "SM60a";
		
		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> abrirCancela()
		{
			var result = Abrir();
			ModuleHelper.GetStatus(ModbusIp.Devices, result);

			return result;
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> fecharCancela()
		{
			var result = Fechar();
			ModuleHelper.GetStatus(ModbusIp.Devices, result);

			return result;
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> statusCancela()
		{
			return GetStatusResult();
		}

		public override int GetPosition()
		{
			return POS_INICIAL;
		}

		public override string GetCharFechado()
		{
			return STATUS_FECHADO;
		}

		public override string GetCharAberto()
		{
			return STATUS_ABERTO;
		}

		public override string GetDeviceName()
		{
			return "Cancela2";
		}
	}

	[EVDERIXDeviceTypeAttribute(DeviceType = "SENSOR")]
	public class Sensor8 : CapitalSensor
	{
		/// <summary>
		/// Character index in the input reply from STATUS_ENTRADA, a separate string from the
		/// status reply, so these indexes may overlap those of the barriers.
		/// </summary>
		public const int POS_INICIAL = 9;

		public override int GetPosition()
		{
			return POS_INICIAL;
		}

		public override string GetDeviceName()
		{
			return "Sensor_8";
		}
	}

	[EVDERIXDeviceTypeAttribute(DeviceType = "SENSOR")]
	public class Sensor7 : CapitalSensor
	{
		public const int POS_INICIAL = 8;

		public override int GetPosition()
		{
			return POS_INICIAL;
		}

		public override string GetDeviceName()
		{
			return "Sensor_7";
		}
	}

	[EVDERIXDeviceTypeAttribute(DeviceType = "SENSOR")]
	public class Sensor6 : CapitalSensor
	{
		public const int POS_INICIAL = 7;

		public override int GetPosition()
		{
			return POS_INICIAL;
		}

		public override string GetDeviceName()
		{
			return "Sensor_6";
		}
	}

	[EVDERIXDeviceTypeAttribute(DeviceType = "SENSOR")]
	public class Sensor5 : CapitalSensor
	{
		public const int POS_INICIAL = 6;

		public override int GetPosition()
		{
			return POS_INICIAL;
		}

		public override string GetDeviceName()
		{
			return "Sensor_5";
		}
	}

	public abstract class Capital : IHRFDevice, IEvderixStatus, ICapital
	{
		/// <summary>
		/// Pause in ms between commands written one after another.
		/// </summary>
		public const int TEMPO_SLEEP = 350;

		protected ModbusIpCapital ModbusIp;

		/// <summary>
		/// Classes que extendem Capital devem implementar a obtenção do status específico do dispositivo
		/// </summary>
		/// <returns></returns>
		public abstract string GetStatus();

		/// <summary>
		/// Recupera o nome (identificador) do dispositivo
		/// </summary>
		/// <returns></returns>
		public abstract string GetDeviceName();

		public void SetModbus(ModbusIpCapital modbusIp)
		{
			ModbusIp = modbusIp;
		}

		public IDictionary<string, string> GetStatusResult()
		{
			var result = new Dictionary<string, string>();
			try
			{
				result.Add("result", GetStatus());
			}
			catch (Exception e)
			{
                // Wraps the read failure with the device name; the inner stack trace is lost, only
                // the message is kept.
                throw new Exception("CLP não respondeu ao comando de status (" + DeviceName + "): " + e.Message);
			}

			// Adds the other devices' status to the same reply.
			ModuleHelper.GetStatus(ModbusIp.Devices, result);

			return result;
		}

	}

	public abstract class CapitalSensor : Capital
	{
		/// <summary>
		/// Classes que extendem CapitalSensor devem implementar a chamada em qual posição pega o status no CLP
		/// </summary>
		/// <returns></returns>
		public abstract int GetPosition();

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> statusSensor()
		{
			return GetStatusResult();
		}

		public override string GetStatus()
		{
			// A set input bit is reported as AUSENTE, a clear one as PRESENTE.
			return ModbusIp.GetStatusEntrada(GetPosition()) ? StatusSensor.AUSENTE.ToString() : StatusSensor.PRESENTE.ToString();
		}
	}

	public abstract class CapitalStatus : Capital
	{
		/// <summary>
		/// Classes que extendem CapitalStatus (cancela/semáforo) devem implementar a chamada em qual posição pega o status no CLP
		/// </summary>
		/// <returns></returns>
		public abstract int GetPosition();

		/// <summary>
		/// Classes que extendem CapitalStatus (cancela/semáforo) devem implementar qual o caractere do comando para fechar
		/// </summary>
		/// <returns></returns>
		public abstract string GetCharFechado();

		/// <summary>
		/// Classes que extendem CapitalStatus (cancela/semáforo) devem implementar qual o caractere do comando para abrir
		/// </summary>
		/// <returns></returns>
		public abstract string GetCharAberto();


		public override string GetStatus()
		{
			// A set status bit is reported as ABERTO; anything else as FECHADO.
			return ModbusIp.GetStatus(GetPosition()) ? StatusCancela.ABERTO.ToString() : StatusCancela.FECHADO.ToString();
		}


		public IDictionary<string, string> Abrir()
		{
			var result = new Dictionary<string, string>();
			ModbusIp.WriteLine(GetCharAberto());
			result.Add("result", "OK");

			return result;
		}

		public IDictionary<string, string> Fechar()
		{
			var result = new Dictionary<string, string>();
			ModbusIp.WriteLine(GetCharFechado());
			result.Add("result", "OK");

			return result;
		}

	}

	public class ModbusIpCapital : IHRFDevice
	{
		public static string ModbusInstanceName = "CLPPic40B";

		public const string ABERTO = "1";
		public const string FECHADO = "0";
		public const string STATUS = "SLa";
		public const string STATUS_ENTRADA = "SEa";
		public const int TOTAL_MILISEGUNDOS_STATUS = 1000;
		public const int TOTAL_MILISEGUNDOS_TIMEOUT = 20000;
		
		public Config Config = new Config();

		/// <summary>
		/// socket connection client
		/// </summary>
		private TcpClient _tcpClient;

		/// <summary>
		/// last status
		/// </summary>
		private string _lastRead;

		/// <summary>
		/// last status
		/// </summary>
		private string _lastReadEntrada;

		/// <summary>
		/// last read date
		/// </summary>
		private DateTime _lastDate = DateTime.MinValue, _lastDateEntrada = DateTime.MinValue;

		#region thread close

		private CancellationTokenSource _tokenSourceClose;
		private CancellationToken _ctCapture;
		private Task _taskClose;
		#endregion

		/// <summary>
		/// inicializa os devices que implementam os comandos da controladora
		/// </summary>
		public override void init()
		{
			base.init();

			// Every concrete ICapital type in this assembly becomes a device keyed by
			// GetDeviceName(); a later type with the same name replaces an earlier one.
			foreach (var type in Assembly.GetAssembly(typeof(ModbusIpCapital)).GetTypes().Where(x => x.GetInterface(typeof(ICapital).FullName) != null))
			{
				if (type.IsAbstract)
				{
					continue;
				}

				var obj = Activator.CreateInstance(type) as ICapital;
				// Types that implement ICapital but not IHRFDevice are created and then dropped.
				if ((obj is IHRFDevice))
				{
					obj.SetModbus(this);

					var device = (IHRFDevice)obj;
					device.DeviceName = obj.GetDeviceName();
					Devices[obj.GetDeviceName()] = device;
				}
			}
		}

		/// <summary>
		/// Lê a resposta da controladora
		/// </summary>
		/// <returns></returns>
		public string ReadLine()
		{
			BusConnect();

			if (_tcpClient.Available == 0)
			{
				return null;
			}

			// Buffer is sized to the bytes already queued; data arriving later stays for the next
			// read.
			var buffer = new byte[_tcpClient.Available];
			return Receive(_tcpClient.Client, buffer, 0, buffer.Length, 350);
		}


		public string Receive(Socket socket, byte[] buffer, int offset, int size, int timeout)
		{
			int received = 0;
			int startTicks = Environment.TickCount;
			var response = string.Empty;

			// Environment.TickCount wraps about every 24.9 days; near the wrap, startTicks +
			// timeout overflows and this loop can end at once.
			while (Environment.TickCount <= startTicks + timeout)
			{
				try
				{
					// Socket.Poll takes microseconds, so 350 here waits 0.35 ms per poll while the
					// outer loop is bounded in milliseconds.
					if (socket.Poll(timeout, SelectMode.SelectRead))
					{
						received += socket.Receive(buffer, offset + received, size - received, SocketFlags.None);
						// The whole buffer is decoded, not just the bytes received, so unfilled
						// bytes become NUL characters at the end of the string.
						response = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
						if (!string.IsNullOrEmpty(response))
						{
							return response;
						}
					}
				}
				catch (SocketException ex)
				{
					Logger.Log("Lorrara.EVDERIX.Clp.Pic40B.ModbusIPCapital", "Receive", ex, EventLogEntryType.Error);

					// Only WouldBlock, IOPending and NoBufferSpaceAvailable are retried after a 5
					// ms pause; other socket errors reach the caller.
					if (ex.SocketErrorCode != SocketError.WouldBlock 
						&& ex.SocketErrorCode != SocketError.IOPending 
						&& ex.SocketErrorCode != SocketError.NoBufferSpaceAvailable)
					{
						throw;
					}

					Thread.Sleep(5);
				}

				if (received >= size)
				{
					return response;
				}
			}		

			// Null means nothing arrived within the timeout.
			return null;
		}

		public bool GetStatus(int posicao)
		{
			//apenas me usado um único dispositivo por vez
			lock (Config)
			{

				// Start from the cached reply; it is reused only while IsValidStatus holds, that
				// is, for at most TOTAL_MILISEGUNDOS_STATUS (1000 ms) after the last write of
				// _lastDate.
				var status = _lastRead;
				if (IsValidStatus(_lastRead, _lastDate))
				{
					return GeResultStatus(posicao, status);
				}

				var tentativa = 0;
				var inicio = DateTime.Now;
				// Polls until three reads in a row agree at this position. A reply that differs
				// from the previous one after the first try resets the count to zero, so a
				// flapping bit keeps looping until the 20000 ms limit throws.
				while (tentativa <= 2)
				{
					WriteLine(STATUS);
					Thread.Sleep(Capital.TEMPO_SLEEP);//sleep básico pós escrita
					status = ReadLine();
					// On the first pass the previous reply may be empty, so the comparison is
					// skipped and the try counts anyway. No reply within the pause (null) is not a
					// try: it is neither compared nor cached, and the loop asks again.
					if (status != null && !string.IsNullOrEmpty(_lastRead))
					{
						//reinicia o contador de tentativas caso seja róbusta o suficiente para sobrepor a leitura anterior
						//assim depois vai poder testar novamente as leituras sucessivas N vezes
						if (!status.Substring(posicao, 1).Equals(_lastRead.Substring(posicao, 1)) && tentativa > 0)
						{
							tentativa = 0;
						}
					}

					// The reply is cached and _lastDate is stamped, so the next call within 1000 ms
					// trusts it.
					if (status != null)
					{
						_lastRead = status;
						_lastDate = DateTime.Now;
						tentativa++;
					}

					// The time limit is checked only after a full write, wait and read cycle, so
					// the real wait can go past 20000 ms by one cycle, about 350 ms plus the read
					// wait.
					if (DateTime.Now.Subtract(inicio).TotalMilliseconds > TOTAL_MILISEGUNDOS_TIMEOUT)
					{
						throw new Exception("tempo excedido leitura dos dados (timeout " + TOTAL_MILISEGUNDOS_TIMEOUT + " milisegundos)");
					}
				}
				
				return GeResultStatus(posicao, status);
			}
			
		}

		public bool GetStatusEntrada(int posicao)
		{
			//apenas me usado um único dispositivo por vez
			lock (Config)
			{

				var status = _lastReadEntrada;
				if (IsValidStatus(_lastReadEntrada, _lastDateEntrada))
				{
					return GeResultStatus(posicao, status);
				}

				var tentativa = 0;
				var inicio = DateTime.Now;
				while (tentativa <= 2)
				{
					WriteLine(STATUS_ENTRADA);
					Thread.Sleep(Capital.TEMPO_SLEEP);//sleep básico pós escrita
					status = ReadLine();
					if (status != null && !string.IsNullOrEmpty(_lastReadEntrada))
					{
						//reinicia o contador de tentativas caso seja róbusta o suficiente para sobrepor a leitura anterior
						//assim depois vai poder testar novamente as leituras sucessivas N vezes
						if (!status.Substring(posicao, 1).Equals(_lastReadEntrada.Substring(posicao, 1)) && tentativa > 0)
						{
							tentativa = 0;
						}
					}

					if (status != null)
					{
						_lastReadEntrada = status;
						_lastDateEntrada = DateTime.Now;
						tentativa++;
					}

					if (DateTime.Now.Subtract(inicio).TotalMilliseconds > TOTAL_MILISEGUNDOS_TIMEOUT)
					{
						throw new Exception("tempo excedido leitura dos dados (timeout " + TOTAL_MILISEGUNDOS_TIMEOUT + " milisegundos)");
					}
				}

				return GeResultStatus(posicao, status);
			}

		}

		private static bool GeResultStatus(int posicao, string status)
		{
			// Character at posicao is "1" for set; any other character counts as not set. Example:
			// status "0011000" with posicao 2 returns true.
			return status.Substring(posicao, 1).Equals(ABERTO);
		}

		/// <summary>
		/// Verifica se a última leitura é válida
		/// </summary>
		/// <returns></returns>
		private bool IsValidStatus(string lastRead, DateTime lastDate)
		{
			if (string.IsNullOrEmpty(lastRead))
			{
				return false;
			}

			if (lastDate == DateTime.MinValue)
			{
				return false;
			}

			return DateTime.Now.Subtract(lastDate).TotalMilliseconds <= TOTAL_MILISEGUNDOS_STATUS;
		}

		public void WriteLine(string valor)
		{
			// Locks the same object as the status reads, so a command is never written in the
			// middle of a status write-and-read cycle.
			lock (Config)
			{
				BusConnect();

				//serão escritos novos dados na conexão, assim a última leitura não será válida
				_lastDate = DateTime.MinValue;

				var data = Encoding.UTF8.GetBytes(valor.ToCharArray());

				_tcpClient.Client.Send(data, 0, data.Length, SocketFlags.None);
			}
		}

		/// <summary>
		/// An empty payload leaves the settings unchanged. The open client is closed, so the next
		/// command connects to the new ip and port.
		/// </summary>
		public override void setConfig(byte[] data)
		{
			if (data.Length == 0)
			{
				return;
			}

			DisposeThread();
			BusDisconnect();

			Config.Ip = XMLTools.extractStringParam(data, "ip");
			// The port is cast to ushort, so values outside 0..65535 wrap silently.
			Config.Porta = (ushort)XMLTools.extractIntParam(data, "porta");
		}

		public override byte[] getConfig()
		{

			var result = new Dictionary<string, string>();
			result["device_id"] = DeviceName;
			result["ip"] = Config.Ip;
			result["porta"] = Convert.ToString(Config.Porta);
			return XMLTools.createSuccessResponse(result);
		}

		public bool Status { get { return _tcpClient != null && _tcpClient.Connected; } }

		internal void BusConnect()
		{
			// Reconnects only when there is no client or it reports not connected; opening a
			// client also restarts the idle-close task.
			if (!Status)
			{
				DisposeThread();

				_tcpClient = new TcpClient(Config.Ip, Config.Porta);
				StartThread();
			}
		}

		internal void BusDisconnect()
		{
			// Locks Config, as writes and reads do, so the close never runs in the middle of a command.
			lock (Config)
			{
				if (_tcpClient == null)
				{
					return;
				}

				if (_tcpClient.Connected)
				{
					_tcpClient.Close();
				}

				_tcpClient = null;
			}
		}

		#region Running in Thread

		internal IDictionary<string, string> execute(string deviceId, string action, IDictionary<string, string> prms)
		{
			object[] parms = new object[0];
			// Parameters are passed only when some exist, so the invoked command must take one
			// IDictionary argument or none.
			if (prms.Count > 0)
			{
				parms = new object[] { prms };
			}

			// An unknown deviceId throws KeyNotFoundException from the dictionary.
			var obj = Devices[deviceId];
			var method = obj.GetType().GetMethod(action);
			// Only public methods marked EVDERIXCommand can be called by name, so helpers like Abrir
			// or GetStatus stay unreachable.
			if (method == null || !Attribute.IsDefined(method, typeof(EVDERIXCommandAttribute)))
			{
				throw new MissingMethodException(obj.GetType().FullName, action);
			}

			return (IDictionary<string, string>)method.Invoke(obj, parms);
		}

		public void DisposeThread()
		{
			if (_tokenSourceClose == null)
			{
				return;
			}

			// The reference is cleared right after Cancel so StartThread can make a new source.
			_tokenSourceClose.Cancel();
			_tokenSourceClose = null;

			try
			{
				// Task.Dispose throws if the task has not finished; that error is ignored on
				// purpose.
				_taskClose.Dispose();
			}
			catch
			{
				//nada
			}

			_taskClose = null;
		}

		public void StartThread()
		{
			DisposeThread();

			_tokenSourceClose = new CancellationTokenSource();
			_ctCapture = _tokenSourceClose.Token;

			// Idle-close task: every 30 s it closes the connection unless cancelled, and the next
			// command reconnects through BusConnect.
			_taskClose = new Task(() => ThreadedCloseWork(_ctCapture), _ctCapture);
			_taskClose.Start();
		}

		private void ThreadedCloseWork(CancellationToken ct)
		{
			try
			{

				while (Status)
				{
					// Cancellation is seen only after the full 30 s sleep, so a cancelled task can
					// still wake once and close a newer connection.
					Thread.Sleep(30000); //thread close, timeout setup

					if (ct.IsCancellationRequested)
					{
						break;
					}

					BusDisconnect();

				}

			}
			catch (ThreadInterruptedException e)
			{
				Logger.Log("Lorrara.EVDERIX.Clp.Pic40B.ModbusIPCapital", "ThreadedCloseWork", e, EventLogEntryType.Error);
			}
		}
		#endregion
	}

	public class Config
	{
        /// <summary>
        /// Defaults used until SET_CONFIG arrives; 502 is the standard Modbus TCP port.
        /// </summary>
        private string ip = "localhost";

		public string Ip
		{
			get { return ip; }
			set { ip = value; }
		}

        private ushort porta = 502;

		public ushort Porta
		{
			get { return porta; }
			set { porta = value; }
		}
	}

	public class ModuleId : IModuleID
	{
		public string getId()
		{
			return "{F6BF9D04-3D67-4543-83A3-7B232F2AEA6E}";
		}

		public string getNome()
		{
			return "Biblioteca para interface CLP PIC40-B";
		}

		public string getDeviceType()
		{
			return "CLP";
		}
	}

	/// <summary>
	/// Implementa comando de reset dos dispositivos CLP - CANCELA 1
	/// </summary>
	[EVDERIXDeviceTypeAttribute(DeviceType = "RESET")]
	public class Reset1 : Capital
	{
		public override string GetStatus()
		{
			// Reset devices report null as their status value.
			return null; //status retorna nulo
		}

		public override string GetDeviceName()
		{
			return "Reset1";
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> reset()
		{
			// Sends the closed commands for lights 1 and 2 and barrier 1, spaced by TEMPO_SLEEP.
			ModbusIp.WriteLine("SM10a"); //semáforo 1
			Thread.Sleep(TEMPO_SLEEP);

			ModbusIp.WriteLine("SM20a"); //semáforo 2
			Thread.Sleep(TEMPO_SLEEP);

			ModbusIp.WriteLine("SM50a"); //cancela 1
			Thread.Sleep(TEMPO_SLEEP);

			return GetStatusResult();
		}
	}

	/// <summary>
	/// Implementa comando de reset dos dispositivos CLP - CANCELA 2
	/// </summary>
	[EVDERIXDeviceTypeAttribute(DeviceType = "RESET")]
	public class Reset2 : Capital
	{
		public override string GetStatus()
		{
			return null; //status retorna nulo
		}

		public override string GetDeviceName()
		{
			return "Reset2";
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> reset()
		{
			// Sends the closed commands for lights 3 and 4 and barrier 2, spaced by TEMPO_SLEEP.
			ModbusIp.WriteLine("SM30a"); //semáforo 3
			Thread.Sleep(TEMPO_SLEEP);

			ModbusIp.WriteLine("SM40a"); //semáforo 4
			Thread.Sleep(TEMPO_SLEEP);

			ModbusIp.WriteLine("SM60a"); //cancela 2
			Thread.Sleep(TEMPO_SLEEP);

			return GetStatusResult();
		}
	}

	[EVDERIXDeviceTypeAttribute(DeviceType = "SEMAFORO")]
	public class Semaforo1 : CapitalStatus
	{
		public const int POS_INICIAL = 2;

		public const string STATUS_ABERTO = "SM11a";
		public const string STATUS_FECHADO = "SM10a";

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> abrirSemaforo()
		{
			// Opens barrier 1, turns this light to the open state, then sends the closed commands
			// for lights 2 and 3, each with a 350 ms pause between writes.
			ModbusIp.WriteLine("SM51a");
			Thread.Sleep(Capital.TEMPO_SLEEP);
			ModbusIp.WriteLine(STATUS_ABERTO);
			Thread.Sleep(Capital.TEMPO_SLEEP);
			ModbusIp.WriteLine("SM20a");
			Thread.Sleep(Capital.TEMPO_SLEEP);

			ModbusIp.WriteLine("SM30a");
			Thread.Sleep(Capital.TEMPO_SLEEP);
			var result = new Dictionary<string, string> { { "result", "OK" } };

			ModuleHelper.GetStatus(ModbusIp.Devices, result);
			return result;			
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> fecharSemaforo()
		{
			IDictionary<string, string> result = Fechar();
			// Waits 3 s after closing this light before the closed commands for it and for barrier
			// 1.
			Thread.Sleep(3000);

			ModbusIp.WriteLine(STATUS_FECHADO);
			Thread.Sleep(Capital.TEMPO_SLEEP);
			
			ModbusIp.WriteLine("SM50a");
			Thread.Sleep(Capital.TEMPO_SLEEP);
			ModuleHelper.GetStatus(ModbusIp.Devices, result);

			return result;
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> statusSemaforo()
		{
			return GetStatusResult();
		}

		public override int GetPosition()
		{
			return POS_INICIAL;
		}

		public override string GetCharFechado()
		{
			return STATUS_FECHADO;
		}

		public override string GetCharAberto()
		{
			return STATUS_ABERTO;
		}

		public override string GetDeviceName()
		{
			return "Semaforo_1";
		}
	}

	[EVDERIXDeviceTypeAttribute(DeviceType = "SEMAFORO")]
	public class Semaforo2 : CapitalStatus
	{
		public const int POS_INICIAL = 3;

		public const string STATUS_ABERTO = "SM21a";
		public const string STATUS_FECHADO = "SM20a";

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> abrirSemaforo()
		{
			ModbusIp.WriteLine("SM51a");
			Thread.Sleep(Capital.TEMPO_SLEEP);
			ModbusIp.WriteLine(STATUS_ABERTO);
			Thread.Sleep(Capital.TEMPO_SLEEP);

			ModbusIp.WriteLine("SM10a");
			Thread.Sleep(Capital.TEMPO_SLEEP);

			ModbusIp.WriteLine("SM30a");
			Thread.Sleep(Capital.TEMPO_SLEEP);

			ModbusIp.WriteLine("SM40a");
			Thread.Sleep(Capital.TEMPO_SLEEP);

			var result = new Dictionary<string, string> { { "result", "OK" } };

			ModuleHelper.GetStatus(ModbusIp.Devices, result);
			return result;			
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> fecharSemaforo()
		{
			IDictionary<string, string> result = Fechar();
			ModuleHelper.GetStatus(ModbusIp.Devices, result);

			return result;
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> statusSemaforo()
		{
			return GetStatusResult();
		}

		public override int GetPosition()
		{
			return POS_INICIAL;
		}

		public override string GetCharFechado()
		{
			return STATUS_FECHADO;
		}

		public override string GetCharAberto()
		{
			return STATUS_ABERTO;
		}

		public override string GetDeviceName()
		{
			return "Semaforo_2";
		}
	}

	[EVDERIXDeviceTypeAttribute(DeviceType = "SEMAFORO")]
	public class Semaforo3 : CapitalStatus
	{
		public const int POS_INICIAL = 4;

		public const string STATUS_ABERTO = "SM31a";
		public const string STATUS_FECHADO = "SM30a";

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> abrirSemaforo()
		{
			// Uses barrier 2's open command, unlike lights 1 and 2, which open barrier 1.
			ModbusIp.WriteLine("SM61a");
			Thread.Sleep(Capital.TEMPO_SLEEP);
			ModbusIp.WriteLine(STATUS_ABERTO);
			Thread.Sleep(Capital.TEMPO_SLEEP);

			ModbusIp.WriteLine("SM20a");
			Thread.Sleep(Capital.TEMPO_SLEEP);

			ModbusIp.WriteLine("SM10a");
			Thread.Sleep(Capital.TEMPO_SLEEP);

			ModbusIp.WriteLine("SM40a");
			Thread.Sleep(Capital.TEMPO_SLEEP);
			var result = new Dictionary<string, string> { { "result", "OK" } };

			ModuleHelper.GetStatus(ModbusIp.Devices, result);
			return result;			
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> fecharSemaforo()
		{
			IDictionary<string, string> result = Fechar();
			ModuleHelper.GetStatus(ModbusIp.Devices, result);

			return result;
		}

		[EVDERIXCommand()]
		[EVDERIXCmdRequestParams()]
		[EVDERIXCmdResponseParamsAttribute("result")]
		public IDictionary<string, string> statusSemaforo()
		{
			return GetStatusResult();
		}

		public override int GetPosition()
		{
			return POS_INICIAL;
		}

		public override string GetCharFechado()
		{
			return STATUS_FECHADO;
		}

		public override string GetCharAberto()
		{
			return STATUS_ABERTO;
		}

		public override string GetDeviceName()
		{
			return "Semaforo_3";
		}
	}

	/// <summary>
	/// Inicialização do Client EVDERIX Framework
	/// </summary>
	public class StartupClient : IHRFStartup
	{
		/// <summary>
		/// Cria/recupera instancia do thread que vai se comunicar com o device da controladora
		/// </summary>
		/// <param name="instanceController"></param>
		public void init(IHRFDeviceController instanceController)
		{
			EVDERIXDeviceFactory<ModbusIpCapital> dFactory = new EVDERIXDeviceFactory<ModbusIpCapital>();
			// Makes sure the default instance exists at startup.
			var device = dFactory.getDevice(instanceController, ModbusIpCapital.ModbusInstanceName, false);
		}
	}

	/// <summary>
	/// Definição da Action SET_CONFIG
	/// </summary>
	[EVDERIXActionAttribute(name = "SET_CONFIG")]
	public class ActionSetConfig : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			EVDERIXDeviceFactory<ModbusIpCapital> dFactory = new EVDERIXDeviceFactory<ModbusIpCapital>();
			var configId = XMLTools.extractStringParam(data, "config_id");
			// true asks the factory to create the instance if needed, unlike the read-only actions
			// below.
			var dev = dFactory.getDevice(instanceController, configId, true);
			dev.setConfig(data);
			// Settings are saved under the module id and device name so they can be loaded again
			// later.
			ConfigTools.SaveConfig(new ModuleId().getId(), dev.DeviceName, data);

			var result = new Dictionary<string, string> { { "status", "OK" } };
			return XMLTools.createSuccessResponse(result);
		}
	}

	/// <summary>
	/// Definição da Action GET_CONFIG
	/// </summary>
	[EVDERIXActionAttribute(name = "GET_CONFIG")]
	public class ActionGetConfig : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			EVDERIXDeviceFactory<ModbusIpCapital> dFactory = new EVDERIXDeviceFactory<ModbusIpCapital>();
			var configId = XMLTools.extractStringParam(data, "config_id");
			var dev = dFactory.getDevice(instanceController, configId, false);

			return dev.getConfig();
		}
	}

	/// <summary>
	/// Definição da Action EXECUTE
	/// </summary>
	[EVDERIXActionAttribute(name = "EXECUTE")]
	public class ActionExecute : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			EVDERIXDeviceFactory<ModbusIpCapital> dFactory = new EVDERIXDeviceFactory<ModbusIpCapital>();
			var configId = XMLTools.extractStringParam(data, "config_id");
			var devCapital = dFactory.getDevice(instanceController, configId, false);

			var deviceId = XMLTools.extractStringParam(data, "device_id");
			var method = XMLTools.extractStringParam(data, "action");
			// Code after this assumes extractDic may return null, yet execute reads prms.Count.
			var paraExec = XMLTools.extractDic(data, "params");
			// config_id selects the controller instance and is not a command parameter, so it is
			// taken out before the call.
			if (paraExec != null && paraExec.ContainsKey("config_id"))
			{
				paraExec.Remove("config_id");
			}

			var result = devCapital.execute(deviceId, method, paraExec);
			return XMLTools.createSuccessResponse(result);
		}
	}

	/// <summary>
	/// Definição da Action GET_INFO
	/// </summary>
	[EVDERIXActionAttribute(name = "GET_INFO")]
	public class ActionGetInfo : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			var result = new Dictionary<string, string>();
			var info = new ModuleId();
			result["id"] = info.getId();
			result["nome"] = info.getNome();
			result["deviceType"] = info.getDeviceType();
			return XMLTools.createSuccessResponse(result);
		}
	}
}
