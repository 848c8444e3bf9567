/*
 * Supplies this module's fixed identifier, display name and device type, used by GET_INFO and
 * SET_CONFIG.
 */
namespace Lorrara.EVDERIX.RFID.Telnet
{
	public class ModuleId : Lorrara.EVDERIX.Lib.IModuleID
	{
		public string getId()
		{
			return "{FE0E7181-23D6-4950-9E13-1C08057BDD3D}";
		}
		public string getNome()
		{
			return "Biblioteca de Comunicação com RFID Telnet";
		}
		public string getDeviceType()
		{
			return "RFID";
		}
	}
}
