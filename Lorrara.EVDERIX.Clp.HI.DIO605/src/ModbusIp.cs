/*
 * Owns the Modbus TCP link to the controller and the registry of sub-devices. init instantiates
 * each non-abstract HIDIO605 type in this assembly, hands it this instance and stores it in
 * Devices. execute later resolves a device id there and invokes a command method by reflection.
 * getConfig and setConfig translate between Config and the XML parameter payload. Each bus helper
 * locks this instance, connects if needed, sends one request to unit 1 and disconnects, so calls
 * from different devices never overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX.Modbus;

namespace Lorrara.EVDERIX.Clp.HI.DIO605
{
	public class ModbusIp : IHRFDevice
	{
		/// <summary>
		/// StartupClient uses this name as the config id when it obtains the default instance at
		/// startup.
		/// </summary>
		public const String ModbusInstanceName = "HIDIO605";

		/// <summary>
		/// Device subclasses read addresses from this object through their _modbusIP reference.
		/// setConfig changes it in place, so they see new values on their next call.
		/// </summary>
		public Config Config = new Config();

		public override void init()
		{
			base.init();
			// Matches the interface by full name and scans every type in the assembly.
			Type[] types = Assembly.GetAssembly(typeof(ModbusIp)).GetTypes().Where(x => x.GetInterface(typeof(HIDIO605).FullName) != null).ToArray();
			foreach (Type type in types)
			{
				// Skips abstract bases such as CancelaImpl and SemaforoImpl.
				if (!type.IsAbstract)
				{
					var dev = Activator.CreateInstance(type) as HIDIO605;
					// Types that implement HIDIO605 without deriving from IHRFDevice are not
					// registered.
					if (dev is IHRFDevice)
					{
						dev.SetModbus(this);
						IHRFDevice a = ((IHRFDevice)dev);
						a.DeviceName = dev.GetDeviceName();
						// The key is the class name, for example "Cancela2", which is the
						// device_id EXECUTE expects. A later type with the same name replaces the
						// earlier one.
						Devices[dev.GetDeviceName()] = a;
					}
				}
			}
		}
		
		public override byte[] getConfig()
		{
			// Null coil settings are sent as empty strings. When sent back, "" fails Int16
			// parsing, becomes 0 in setConfig and returns to null.
			Dictionary<String, String> retorno = new Dictionary<String, String>
			{
				{"device_id", DeviceName},
				{"ip", Config.Ip},
				{"porta", Convert.ToString(Config.Porta)},
				{"EndSensor1", Convert.ToString(Config.EndSensor1)},
				{"EndSensor2", Convert.ToString(Config.EndSensor2)},
				{"EndSensor3", Convert.ToString(Config.EndSensor3)},
				{"EndSensor4", Convert.ToString(Config.EndSensor4)},
				{"EndCancela1", Convert.ToString(Config.EndCancela1)},
				{"EndCancela2", Convert.ToString(Config.EndCancela2)},
				{"EndCancela3", Convert.ToString(Config.EndCancela3)},
				{"EndCancela4", Convert.ToString(Config.EndCancela4)},
				{"EndSemaforo1", Convert.ToString(Config.EndSemaforo1)},
				{"EndSemaforo2", Convert.ToString(Config.EndSemaforo2)},
				{"EndSemaforo3", Convert.ToString(Config.EndSemaforo3)},
				{"EndSemaforo4", Convert.ToString(Config.EndSemaforo4)},
				{"LadOpenCancela1", Config.LadOpenCancela1 == null ? string.Empty : Config.LadOpenCancela1.ToString()},
				{"LadOpenCancela2", Config.LadOpenCancela2 == null ? string.Empty : Config.LadOpenCancela2.ToString()},
				{"LadOpenCancela3", Config.LadOpenCancela3 == null ? string.Empty : Config.LadOpenCancela3.ToString()},
				{"LadOpenCancela4", Config.LadOpenCancela4 == null ? string.Empty : Config.LadOpenCancela4.ToString()},
				{"LadCloseCancela1", Config.LadCloseCancela1 == null ? string.Empty : Config.LadCloseCancela1.ToString()},
				{"LadCloseCancela2", Config.LadCloseCancela2 == null ? string.Empty : Config.LadCloseCancela2.ToString()},
				{"LadCloseCancela3", Config.LadCloseCancela3 == null ? string.Empty : Config.LadCloseCancela3.ToString()},
				{"LadCloseCancela4", Config.LadCloseCancela4 == null ? string.Empty : Config.LadCloseCancela4.ToString()},
			};

			return XMLTools.createSuccessResponse(retorno);
		}

		public override void setConfig(byte[] data)
		{
			// An empty payload leaves the current Config untouched.
			if (data.Length == 0) return;

			// A fresh Config supplies fallbacks for missing or unparsable addresses.
			Config defConfig = new Config();

			Config.Ip = XMLTools.extractStringParam(data, "ip");
			// Port has no fallback: a value outside 0..65535, such as 70000, makes
			// Convert.ToUInt16 throw.
			Config.Porta = System.Convert.ToUInt16(XMLTools.extractIntParam(data, "porta"));

			Config.EndSensor1 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndSensor1"), defConfig.EndSensor1);
			Config.EndSensor2 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndSensor2"), defConfig.EndSensor2);
			Config.EndSensor3 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndSensor3"), defConfig.EndSensor3);
			Config.EndSensor4 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndSensor4"), defConfig.EndSensor4);

			Config.EndCancela1 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndCancela1"), defConfig.EndCancela1);
			Config.EndCancela2 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndCancela2"), defConfig.EndCancela2);
			Config.EndCancela3 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndCancela3"), defConfig.EndCancela3);
			Config.EndCancela4 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndCancela4"), defConfig.EndCancela4);

			Config.EndSemaforo1 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndSemaforo1"), defConfig.EndSemaforo1);
			Config.EndSemaforo2 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndSemaforo2"), defConfig.EndSemaforo2);
			Config.EndSemaforo3 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndSemaforo3"), defConfig.EndSemaforo3);
			Config.EndSemaforo4 = GetConfigShortValue(XMLTools.extractStringParam(data, "EndSemaforo4"), defConfig.EndSemaforo4);
			
			// 0 is the fallback so that missing or invalid coil settings turn into null below.
			Int16 LadOpenCancela1 = GetConfigShortValue(XMLTools.extractStringParam(data, "LadOpenCancela1"), 0);
			Int16 LadOpenCancela2 = GetConfigShortValue(XMLTools.extractStringParam(data, "LadOpenCancela2"), 0);
			Int16 LadOpenCancela3 = GetConfigShortValue(XMLTools.extractStringParam(data, "LadOpenCancela3"), 0);
			Int16 LadOpenCancela4 = GetConfigShortValue(XMLTools.extractStringParam(data, "LadOpenCancela4"), 0);

			Int16 LadCloseCancela1 = GetConfigShortValue(XMLTools.extractStringParam(data, "LadCloseCancela1"), 0);
			Int16 LadCloseCancela2 = GetConfigShortValue(XMLTools.extractStringParam(data, "LadCloseCancela2"), 0);
			Int16 LadCloseCancela3 = GetConfigShortValue(XMLTools.extractStringParam(data, "LadCloseCancela3"), 0);
			Int16 LadCloseCancela4 = GetConfigShortValue(XMLTools.extractStringParam(data, "LadCloseCancela4"), 0);
			
			// For example, "40" stores 40 and selects the coil pulse, while "" or "abc" gives 0
			// and stores null. Because 0 means null, coil address 0 cannot be selected.
			Config.LadOpenCancela1 = LadOpenCancela1 == 0 ? (Int16?)null : (Int16?)LadOpenCancela1;
			Config.LadOpenCancela2 = LadOpenCancela2 == 0 ? (Int16?)null : (Int16?)LadOpenCancela2;
			Config.LadOpenCancela3 = LadOpenCancela3 == 0 ? (Int16?)null : (Int16?)LadOpenCancela3;
			Config.LadOpenCancela4 = LadOpenCancela4 == 0 ? (Int16?)null : (Int16?)LadOpenCancela4;

			Config.LadCloseCancela1 = LadCloseCancela1 == 0 ? (Int16?)null : (Int16?)LadCloseCancela1;
			Config.LadCloseCancela2 = LadCloseCancela2 == 0 ? (Int16?)null : (Int16?)LadCloseCancela2;
			Config.LadCloseCancela3 = LadCloseCancela3 == 0 ? (Int16?)null : (Int16?)LadCloseCancela3;
			Config.LadCloseCancela4 = LadCloseCancela4 == 0 ? (Int16?)null : (Int16?)LadCloseCancela4;
		}

		/// <summary>
		/// Null returns the default. Text that is not a number, or that falls outside -32768..32767
		/// such as "40000", is caught and also returns the default.
		/// </summary>
		private Int16 GetConfigShortValue(String param, Int16 defaultValue)
		{
			if (param == null) return defaultValue;
			try
			{
				return Convert.ToInt16(param);
			}
			catch
			{
				return defaultValue;
			}
		}
		/// <summary>
		/// Created lazily by MbMaster. Cleared by the exception handler and by BusDisconnect, so
		/// the next access builds a new client.
		/// </summary>
		private ModbusTCP _mbMaster;

		public ModbusTCP MbMaster
		{
			get
			{
				if (_mbMaster == null) {
					_mbMaster = new ModbusTCP(true);
					_mbMaster.OnException += new ModbusTCP.ExceptionData(mbMaster_OnException);
				}
				return _mbMaster;
			}
		}

		/// <summary>
		/// On a Modbus exception reply, the client is closed and dropped without using id, function
		/// or exception. Errors while closing are swallowed.
		/// </summary>
		public void mbMaster_OnException(ushort id, byte function, byte exception)
		{
			try
			{
				_mbMaster.disconnect();
				_mbMaster.Dispose();
			}
			catch { }
			_mbMaster = null;
		}
		public void BusConnect()
		{
			// Reading MbMaster here also creates the client when it is null.
			if(MbMaster.connected == false)
			{
				MbMaster.connect(Config.Ip, Config.Porta);
			}
		}
		public void BusDisconnect()
		{
			if (_mbMaster != null && _mbMaster.connected == true)
			{
				MbMaster.disconnect();
			}
			// Cleared even when the client was not connected, so each request works with a freshly
			// built client.
			_mbMaster = null;
		}

		/// <summary>
		/// The action must name a public method marked EVDERIXCommand on the target device. An unknown
		/// deviceId throws KeyNotFoundException.
		/// </summary>
		public Dictionary<String, String> execute(String deviceId, String action, Dictionary<String, String> prms)
		{
			// With no parameters the method is invoked with zero arguments. Otherwise the whole
			// dictionary is passed as its single argument.
			Object[] param = new Object[0];

			if (prms.Count > 0)
			{
				param = new Object[] { prms };
			}
			var dev = Devices[deviceId];
			// Looks up a public method by exact name. Overloads sharing that name make GetMethod
			// throw AmbiguousMatchException.
			MethodInfo method = dev.GetType().GetMethod(action);
			if (!IsCommand(method))
			{
				throw new MissingMethodException(dev.GetType().Name, action);
			}
			// The cast holds for Reset.reset as well, whose declared IDictionary return is a
			// Dictionary instance.
			return (Dictionary<String, String>)method.Invoke(dev, param);
		}

		private static bool IsCommand(MethodInfo method)
		{
			// Accepts the attribute whether its type name is written with or without the Attribute
			// suffix.
			return method != null && method.GetCustomAttributes(true)
				.Any(a => a.GetType().Name == "EVDERIXCommand" || a.GetType().Name == "EVDERIXCommandAttribute");
		}

		public int[] Get(int address, int range)
		{
			lock (this)
			{
				byte[] data = new byte[range];
				// Convert.ToUInt16 throws on a negative address, while SetSingle, GetCoil and
				// SetCoil use a plain cast that wraps, for example -1 to 65535.
				ushort a = System.Convert.ToUInt16(address);
				ushort r = System.Convert.ToUInt16(range);
				BusConnect();
				// Reads range holding registers from unit 1. The byte pairs are then combined by
				// dataTransform.
				MbMaster.ReadHoldingRegister(1, a, r, ref data);
				BusDisconnect();
				return dataTransform(data);
			}
		}
		public void SetSingle(int address, int value)
		{
			lock (this)
			{
				ushort a = (ushort)address;

				BusConnect();
				byte[] pdu = new byte[1];
				// The value goes out as two bytes, high byte first.
				MbMaster.WriteSingleRegister(1, a, dataTransform(1, value), ref pdu);
				BusDisconnect();
			}
		}

		public int[] GetCoil(int address)
		{
			lock(this)
			{
				ushort a = (ushort)address;
				byte[] data = new byte[0];

				BusConnect();
				// Reads a single coil from unit 1.
				MbMaster.ReadCoils(1, a, 1, ref data);
				BusDisconnect();
				return coilTransform(data);
			}
		}

		public void SetCoil(int address, bool onOff)
		{
			lock(this)
			{
				ushort a = (ushort)address;
				byte[] data = new byte[0];

				BusConnect();
				// Writes one coil on unit 1, on for true and off for false.
				MbMaster.WriteSingleCoils(1, a, onOff, ref data);
				BusDisconnect();
			}
		}

		/// <summary>
		/// Joins byte pairs high byte first: 0x01, 0x02 gives 258. Null or fewer than two bytes
		/// returns null, which the status parsers turn into INDEFINIDO.
		/// </summary>
		private int[] dataTransform(byte[] data)
		{
			if(data == null || data.Length < 2)
			{
				return null;
			}

			int[] output = new int[data.Length / 2];
			for (int i = 0; i < data.Length; i+=2)
			{
				output[i/2] = data[i] * 256 + data[i+1];
			}
			return output;
		}

		/// <summary>
		/// Builds num 16-bit words in network order, so 1 becomes 0x00, 0x01. Only the first word
		/// gets the value; any further words stay 0.
		/// </summary>
		private byte[] dataTransform(int num, int value)
		{
			byte[] output = new byte[num * 2];
			int[] array = new int[num];

			array[0] = value;

			for (int i = 0; i < num; i++)
			{
				// The cast to Int16 keeps only the low 16 bits of value.
				var variableInBytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)array[i]));
				output[i * 2] = variableInBytes[0];
				output[i * 2 + 1] = variableInBytes[1];
			}

			return output;
		}

		/// <summary>
		/// Each returned byte becomes one int. Null or empty returns null, which ParseCoilParameter
		/// turns into an exception.
		/// </summary>
		private int[] coilTransform(byte[] data)
		{
			if(data == null || data.Length == 0)
			{
				return null;
			}

			return Array.ConvertAll(data, x => System.Convert.ToInt32(x));
		}
	}
}
