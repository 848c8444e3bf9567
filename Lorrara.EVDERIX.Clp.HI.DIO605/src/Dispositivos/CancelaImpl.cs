/*
 * Base for the four gate devices: subclasses supply Abrir, Fechar and GetStatus for their own
 * addresses. This class exposes the commands that ModbusIp.execute invokes by name. ModbusIp.init
 * calls SetModbus, and a command needs it set before it runs. Open and close read the status
 * first, write only when the gate is not already in the target state, and reply OK either way.
 * ManageCancelaLadder drives a coil pulse and polls the status register.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.HI.DIO605.Dispositivos
{
	public abstract class CancelaImpl : IHRFDevice, HIDIO605
	{
		/// <summary>
		/// Método para abrir a cancela
		/// </summary>
		public abstract void Abrir();

		/// <summary>
		/// Método para fechar a cancela
		/// </summary>
		public abstract void Fechar();

		/// <summary>
		/// Método para pegar o status da cancela
		/// </summary>
		/// <returns></returns>
		public abstract StatusCancela GetStatus();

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
		public Dictionary<String, String> abrirCancela()
		{
			if(GetStatus() != StatusCancela.ABERTO)
			{
				Abrir();
			}
			return new Dictionary<String, String> { { "result", "OK" } };
		}

		[EVDERIXCommand]
		[EVDERIXCmdRequestParams]
		[EVDERIXCmdResponseParams("result")]
		public Dictionary<String, String> fecharCancela()
		{
			if (GetStatus() != StatusCancela.FECHADO)
			{
				Fechar();
			}
			return new Dictionary<String, String> { { "result", "OK" } };
		}

		[EVDERIXCommand]
		[EVDERIXCmdRequestParams]
		[EVDERIXCmdResponseParams("result")]
		public Dictionary<String, String> statusCancela()
		{
			return new Dictionary<String, String> { { "result", GetStatus().ToString() } };
		}

		/// <summary>
		/// Maps the first register value: 0 gives FECHADO, 1 gives ABERTO, and any other value,
		/// such as 2, or a null read gives INDEFINIDO.
		/// </summary>
		protected StatusCancela ParseStatusCancela(int[] ret)
		{
			if (ret != null && ret[0] == 0)
			{
				return StatusCancela.FECHADO;
			}
			else if (ret != null && ret[0] == 1)
			{
				return StatusCancela.ABERTO;
			}
			return StatusCancela.INDEFINIDO;
		}

		/// <summary>
		/// Unlike the status parser, a null coil read throws instead of falling back to a default.
		/// </summary>
		protected bool ParseCoilParameter(int[] ret)
		{
			if (ret != null && ret[0] == 0)
			{
				return false;
			}
			else if (ret != null && ret[0] == 1)
			{
				return true;
			}
			throw new Exception("Parâmetro Read Coil não retornado!");
		}
		
		protected void ManageCancelaLadder(Int16 coilAddress, StatusCancela expectedStatus)
		{
			// The lock serializes pulses on this gate. Each bus call also takes the separate
			// ModbusIp lock.
			lock(this)
			{
				// If the coil is already on, it is switched off and given 100 ms so the next write
				// turns it from off to on.
				if (ParseCoilParameter(_modbusIP.GetCoil(coilAddress)))
				{
					_modbusIP.SetCoil(coilAddress, false);
					Thread.Sleep(100);
				}

				_modbusIP.SetCoil(coilAddress, true);
				Thread.Sleep(2000);

				// The loop makes 51 passes (i = 0..50) with 100 ms sleeps, so about 5.1 s of
				// waiting after the initial 2 s.
				for(int i=0; i<=50; i++)
				{
					StatusCancela statusCancela = GetStatus();
					// INDEFINIDO also ends the wait, so a failed status read releases the coil at
					// once.
					if(statusCancela == expectedStatus || statusCancela == StatusCancela.INDEFINIDO)
					{
						_modbusIP.SetCoil(coilAddress, false);
						Thread.Sleep(100);
						return;
					}

					Thread.Sleep(100);
				}

				// On timeout, the coil is switched off only if it still reads on.
				if (ParseCoilParameter(_modbusIP.GetCoil(coilAddress)))
				{
					_modbusIP.SetCoil(coilAddress, false);
					Thread.Sleep(100);
				}
			}

		}
	}
}
