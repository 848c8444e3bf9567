using Lorrara.EVDERIX.Lib;

//
// Este arquivo deve ser sempre incluido em qualquer módulo EVDERIX. Nele, deve constar o id único
// do módulo que será utilizado para identificá-lo, bem como seu nome, que será utilizado para
// exibição na lista de módulos EVDERIX. O id único é gerado utilizando um GUID.
//
namespace Lorrara.EVDERIX.Camera.IPVT
{
	public class ModuleID: IModuleID
	{ 
		/// <summary>
		/// Keep this id unchanged: SET_CONFIG passes it to ConfigTools.SaveConfig and GET_INFO
		/// reports it.
		/// </summary>
		public string getId()
		{
			return "{3D22E9DF-61EB-48E3-932E-091D6C28B4EB}";

		}
		
		public string getNome()
		{
			return "Biblioteca de Comunicação com Câmera IPVT"; 
		}

		public string getDeviceType()
		{
			return "CAMERA";
		}
	} 
}
