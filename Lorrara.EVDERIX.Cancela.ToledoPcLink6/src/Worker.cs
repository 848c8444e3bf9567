/*
 * Holds one device's settings and its PClink6 handle. UpdateStatus connects lazily via Seta_Ip,
 * reads the input word and maps the Entrada bit to ABERTO or FECHADO. AbrirCancela and
 * FecharCancela refresh that state and, unless it already matches, pulse the Saida output 0 then
 * 1. done, and setConfig with non-empty data, just clear the cached handle, so the next read
 * reconnects with the current IP.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;
using System.Threading;

namespace Lorrara.EVDERIX.Cancela.ToledoPcLink6
{

	public enum StatusCancela
	{
		ABERTO,
		FECHADO,
		INDEFINIDO
	}

	public class Worker : IHRFDevice
	{
		public StatusCancela CurrentStatus;

		public int Status { set; get; }
		/// <summary>
		/// int.MinValue marks no connection; Conectar replaces it with the Seta_Ip result.
		/// </summary>
		private int _numPlacaFirex = int.MinValue;
		public int NumPlacaFirex
		{
			set { _numPlacaFirex = value; }
			get { return _numPlacaFirex; }
		}
		public Config Config = new Config();

		public void AbrirCancela()
		{
			this.UpdateStatus();
			if (CurrentStatus == StatusCancela.ABERTO)
				return;

			// Both methods send this same pulse with 250 ms pauses. CurrentStatus is then set
			// without re-reading the inputs.
			Status = InvokePcLink6.DIO_OutBit(NumPlacaFirex, Config.Saida, 0);
			Thread.Sleep(250);
			Status = InvokePcLink6.DIO_OutBit(NumPlacaFirex, Config.Saida, 1);
			Thread.Sleep(250);
			CurrentStatus = StatusCancela.ABERTO;
		}

		public void FecharCancela()
		{
			this.UpdateStatus();
			if (CurrentStatus == StatusCancela.FECHADO)
				return;

			Status = InvokePcLink6.DIO_OutBit(NumPlacaFirex, Config.Saida, 0);
			Thread.Sleep(250);
			Status = InvokePcLink6.DIO_OutBit(NumPlacaFirex, Config.Saida, 1);
			Thread.Sleep(250);
			CurrentStatus = StatusCancela.FECHADO;
		}

        public void UpdateStatus()
		{
            this.Conectar();
			int portas = InvokePcLink6.DIO_InPort ( NumPlacaFirex );
			if( portas == -1)
			{
				CurrentStatus = StatusCancela.INDEFINIDO;
				return;
			}
			int portaCancela = 1;
			for( int i = 0; i < 8 ; i++ )
				if( i == Config.Entrada )
				{
					// A set bit gives ABERTO and a clear bit gives FECHADO. For example, Entrada 2
					// gives mask 4, and portas 5 (binary 101) gives ABERTO. An Entrada outside 0–7
					// leaves CurrentStatus unchanged.
					CurrentStatus = (StatusCancela) ( (portas & portaCancela ) > 0 ? 0 : 1 );
					return;
				}
				else
					portaCancela *= 2;
		}
        private void Conectar()
        {
            if (NumPlacaFirex != int.MinValue)
            {
                return;
            }

            this.NumPlacaFirex = InvokePcLink6.Seta_Ip( this.Config.Ip );            
        }
        private void Desconectar()
        {
            NumPlacaFirex = int.MinValue;
        }
		public override void setConfig(byte[] data)
		{
			// Empty data keeps the old settings and connection.
			if( data.Length == 0 ) return;
			Desconectar();

			Config.Ip = XMLTools.extractStringParam(data, "ip");
			Config.Saida = XMLTools.extractIntParam(data, "saida");
			Config.Entrada = XMLTools.extractIntParam(data, "entrada");
		}
		public override byte[] getConfig()
		{
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic["device_id"] = DeviceName;
			dic["ip"] = Config.Ip;
			dic["saida"] = Config.Saida.ToString();
			dic["entrada"] = Config.Entrada.ToString();
			return XMLTools.createSuccessResponse(dic);
		}

		public override void done()
		{
            Desconectar();
        }
	}
}
