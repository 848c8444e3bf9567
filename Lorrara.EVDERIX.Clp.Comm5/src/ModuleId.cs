/*
 * Fixed module identity. GET_INFO reports it, and SET_CONFIG saves configuration under its id.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Comm5
{
	public class ModuleID : IModuleID
    {
		public string getId()
		{
			return "{7886283D-D5DB-D4E3-0E05-38FB4A8C0065E}";
		}

		public string getNome()
		{
			return "Biblioteca para interface CLP da Comm5";
		}

		public string getDeviceType()
		{
			return "CLP";
		}
	}
}
