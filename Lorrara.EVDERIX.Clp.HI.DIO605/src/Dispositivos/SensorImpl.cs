/*
 * Base class for the numbered sensors. SetModbus must be called before GetStatus, because
 * GetStatus reads through _modbusIp. The first value read is mapped to a StatusSensor, and
 * statusSensor exposes that result as a command.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Modbus;

namespace Lorrara.EVDERIX.Clp.HI.DIO605.Dispositivos
{
	public abstract class SensorImpl : IHRFDevice, HIDIO605
	{
		protected ModbusIp _modbusIp;

		public abstract StatusSensor GetStatus();

		public string GetDeviceName()
		{
			return this.GetType().Name;
		}

		public void SetModbus(ModbusIp modbusIp)
		{
			_modbusIp = modbusIp;
		}

		[EVDERIXCommand]
		[EVDERIXCmdResponseParams("result")]
		[EVDERIXCmdRequestParams()]
		public IDictionary<string, string> statusSensor()
		{
			// Returns a one-entry map under the key "result" that holds the enum name, for example
			// "PRESENTE".
			var result = new Dictionary<String, String>();
			result.Add("result", GetStatus().ToString());
			return result;
		}

		protected StatusSensor ParseStatusSensor(int[] ret)
		{
			// The mapping is inverted: 1 gives AUSENTE and 0 gives PRESENTE, while null or any
			// other value gives INDEFINIDO.
			if (ret != null && ret[0] == 1)
				return StatusSensor.AUSENTE;

			if (ret != null && ret[0] == 0)
				return StatusSensor.PRESENTE;

			return StatusSensor.INDEFINIDO;
		}
	}
}
