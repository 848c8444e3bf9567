/*
 * Returns this module's fixed id, nome and deviceType. GET_INFO reports them, and SET_CONFIG saves
 * config under the id.
 */
using Lorrara.EVDERIX.Lib;
namespace Lorrara.EVDERIX.Cancela.ToledoPcLink6
{
	public class ModuleId : IModuleID
	{
		public string getId()
		{
			return "{89CF3C3E-9661-423E-B914-045687194876}";
		}
		public string getNome()
		{
			return "Biblioteca de Comunicação com Cancela Toledo PcLink6";
		}
		public string getDeviceType()
		{
			return "CANCELA";
		}
	}
}
