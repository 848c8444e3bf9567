using System;
using System.Net.Sockets;

namespace Lorrara.EVDERIX.Modbus
{
	/// <summary>
	/// Modbus TCP master: one request at a time on one connection, unit 1, the caller's id as the
	/// transaction id. A device exception reply raises OnException and leaves the values as they were.
	/// </summary>
	public class ModbusTCP : IDisposable
	{
		public delegate void ExceptionData(ushort id, byte function, byte exception);

		public event ExceptionData OnException;

		private const int TIMEOUT = 3000;

		private TcpClient _client;
		private NetworkStream _stream;

		public ModbusTCP(bool connectSync) { }

		public bool connected { get { return _client != null && _client.Connected; } }

		public void connect(string ip, ushort port)
		{
			_client = new TcpClient(ip, port) { SendTimeout = TIMEOUT, ReceiveTimeout = TIMEOUT };
			_stream = _client.GetStream();
		}

		public void disconnect()
		{
			if (_client != null) _client.Close();
			_client = null;
		}

		public void Dispose() { disconnect(); }

		/// <summary>FC03: values gets the register bytes, two per register, big-endian.</summary>
		public void ReadHoldingRegister(ushort id, ushort start, ushort count, ref byte[] values)
		{
			var reply = Request(id, 3, start, count);
			if (reply != null) values = Data(reply);
		}

		/// <summary>FC01: values gets the packed coil bytes, first coil in bit 0.</summary>
		public void ReadCoils(ushort id, ushort start, ushort count, ref byte[] values)
		{
			var reply = Request(id, 1, start, count);
			if (reply != null) values = Data(reply);
		}

		/// <summary>FC06: result gets the echoed address and value.</summary>
		public void WriteSingleRegister(ushort id, ushort start, byte[] value2bytes, ref byte[] result)
		{
			var reply = Request(id, 6, start, (ushort)(value2bytes[0] << 8 | value2bytes[1]));
			if (reply != null) result = reply;
		}

		/// <summary>FC05: result gets the echoed address and value.</summary>
		public void WriteSingleCoils(ushort id, ushort start, bool on, ref byte[] result)
		{
			var reply = Request(id, 5, start, (ushort)(on ? 0xFF00 : 0));
			if (reply != null) result = reply;
		}

		private static byte[] Data(byte[] reply)
		{
			var data = new byte[reply[0]];
			Array.Copy(reply, 1, data, 0, data.Length);
			return data;
		}

		/// <summary>Sends function, address, value; returns the reply PDU after the function code, or null on an exception reply.</summary>
		private byte[] Request(ushort id, byte function, ushort address, ushort value)
		{
			var frame = new byte[] { (byte)(id >> 8), (byte)id, 0, 0, 0, 6, 1, function, (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value };
			_stream.Write(frame, 0, frame.Length);
			var header = Read(7);
			var pdu = Read((header[4] << 8 | header[5]) - 1);
			if (pdu[0] == function)
				return Tail(pdu);
			if (OnException != null) OnException(id, function, pdu.Length > 1 ? pdu[1] : (byte)0);
			return null;
		}

		private static byte[] Tail(byte[] pdu)
		{
			var rest = new byte[pdu.Length - 1];
			Array.Copy(pdu, 1, rest, 0, rest.Length);
			return rest;
		}

		private byte[] Read(int length)
		{
			var buffer = new byte[length];
			for (int read = 0, n; read < length; read += n)
				if ((n = _stream.Read(buffer, read, length - read)) == 0)
					throw new SocketException((int)SocketError.ConnectionReset);
			return buffer;
		}
	}
}
