/*
 * A device named Reset whose reset command replies OK without touching the bus.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.HI.DIO605.Dispositivos
{
	[EVDERIXDeviceType(DeviceType = "RESET")]
	public class Reset : IHRFDevice, HIDIO605
	{
		public String GetDeviceName()
		{
			return GetType().Name;
		}

		/// <summary>
		/// Executa um Reset no device.
		/// </summary>
		/// <returns>Dictionary Reset</returns>
		[EVDERIXCommand]
		[EVDERIXCmdRequestParams]
		[EVDERIXCmdResponseParams("result")]
		public IDictionary< String, String> reset()
		{
			return new Dictionary<String, String> { { "result", "OK" } };
		}

		/// <summary>
		/// Left empty, so this device holds no ModbusIp, but init still registers it like the other
		/// HIDIO605 devices.
		/// </summary>
		public void SetModbus(ModbusIp modbusIp)
		{
		}
	}
}
