/*
 * Contract for devices that are given a ModbusIp and report a name.
 */
using Lorrara.EVDERIX.Modbus;

namespace Lorrara.EVDERIX.Clp.HI.DIO605
{
	public interface HIDIO605
	{
		void SetModbus(ModbusIp modbusIp);
		string GetDeviceName();
	}
}
