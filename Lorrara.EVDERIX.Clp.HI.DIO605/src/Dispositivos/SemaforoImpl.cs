using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.HI.DIO605.Dispositivos
{
	/// <summary>
	/// Base for the four traffic lights. Subclasses supply only the register address.
	/// </summary>
	public abstract class SemaforoImpl : IHRFDevice, HIDIO605
	{
		/// <summary>
		/// Método para abrir o semáforo
		/// </summary>
		public abstract void Abrir();

		/// <summary>
		/// Método para fechar o semáforo
		/// </summary>
		public abstract void Fechar();

		/// <summary>
		/// Método para pegar o status do semáforo
		/// </summary>
		/// <returns></returns>
		public abstract StatusSemaforo GetStatus();

		protected ModbusIp _modbusIP;

		/// <summary>
		/// Fornece o nome do dispositivo, normalmente é o nome da classe
		/// </summary>
		/// <returns></returns>
		public String GetDeviceName()
		{
			return GetType().Name;
		}

		/// <summary>
		/// Recebe uma instância do controlador ModbusIP
		/// </summary>
		/// <param name="modbusIp"></param>
		public void SetModbus(ModbusIp modbusIp)
		{
			_modbusIP = modbusIp;
		}

		[EVDERIXCommand]
		[EVDERIXCmdRequestParams]
		[EVDERIXCmdResponseParams("result")]
		public Dictionary<String, String> abrirSemaforo()
		{
			// The register is written only when the current status differs. An INDEFINIDO status
			// still triggers the write.
			if (GetStatus() != StatusSemaforo.ABERTO)
			{
				Abrir();
			}
			return new Dictionary<String, String> { { "result", "OK" } };
		}

		[EVDERIXCommand]
		[EVDERIXCmdRequestParams]
		[EVDERIXCmdResponseParams("result")]
		public Dictionary<String, String> fecharSemaforo()
		{
			if (GetStatus() != StatusSemaforo.FECHADO)
			{
				Fechar();
			}
			return new Dictionary<String, String> { { "result", "OK" } };
		}

		[EVDERIXCommand]
		[EVDERIXCmdRequestParams]
		[EVDERIXCmdResponseParams("result")]
		public Dictionary<String, String> statusSemaforo()
		{
			return new Dictionary<String, String> { { "result", GetStatus().ToString() } };
		}

		/// <summary>
		/// Null or any value other than 0 or 1 gives INDEFINIDO, so a failed read is never reported
		/// as a definite state.
		/// </summary>
		protected StatusSemaforo ParseStatusSemaforo(int[] ret)
		{
			if (ret != null && ret[0] == 0)
			{
				return StatusSemaforo.FECHADO;
			}
			else if (ret != null && ret[0] == 1)
			{
				return StatusSemaforo.ABERTO;
			}
			return StatusSemaforo.INDEFINIDO;
		}
	}
}
