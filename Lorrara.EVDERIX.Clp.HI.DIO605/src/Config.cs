/*
 * Holds the TCP target and the register and coil addresses that ModbusIp and the gate and light
 * classes read through ModbusIp.Config.
 */
using System;

namespace Lorrara.EVDERIX.Clp.HI.DIO605
{
	public class Config
	{
		public String Ip { get; set; } = "127.0.0.1";
		public ushort Porta { get; set; } = 502;
		/// <summary>
		/// Addresses are Int16, so configured values must lie in -32768..32767. The defaults, such
		/// as 31112, fit within that range.
		/// </summary>
		public Int16 EndSensor1 { get; set; } = 31112;
		public Int16 EndSensor2 { get; set; } = 31113;
		public Int16 EndSensor3 { get; set; } = 31114;
		public Int16 EndSensor4 { get; set; } = 31115;
		public Int16 EndCancela1 { get; set; } = 31131;
		public Int16 EndCancela2 { get; set; } = 31132;
		public Int16 EndCancela3 { get; set; } = 31133;
		public Int16 EndCancela4 { get; set; } = 31134;
		public Int16 EndSemaforo1 { get; set; } = 31135;
		public Int16 EndSemaforo2 { get; set; } = 31136;
		public Int16 EndSemaforo3 { get; set; } = 31137;
		public Int16 EndSemaforo4 { get; set; } = 31138;

		/// <summary>
		/// Null sends a gate through a plain register write. A value selects the coil pulse in
		/// ManageCancelaLadder. setConfig stores 0 as null.
		/// </summary>
		public Int16? LadOpenCancela1 { get; set; }
		public Int16? LadOpenCancela2 { get; set; }
		public Int16? LadOpenCancela3 { get; set; }
		public Int16? LadOpenCancela4 { get; set; }
		public Int16? LadCloseCancela1 { get; set; }
		public Int16? LadCloseCancela2 { get; set; }
		public Int16? LadCloseCancela3 { get; set; }
		public Int16? LadCloseCancela4 { get; set; }

	}
}
