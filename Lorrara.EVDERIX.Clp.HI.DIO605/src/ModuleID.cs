/*
 * Returns fixed module identity strings. The id also keys the configuration saved by SET_CONFIG.
 */
namespace Lorrara.EVDERIX.Clp.HI.DIO605
{
	public class ModuleID : Lorrara.EVDERIX.Lib.IModuleID
	{
		public string getId()
		{
			return "{1DEEBFEB-B17E-D430-4E06-38FB4A8C02CBB}";
		}

		public string getNome()
		{
			return "Biblioteca para interface CLP da HI Tecnologia DIO605";
		}

		public string getDeviceType()
		{
			return "CLP";
		}
	}
}
