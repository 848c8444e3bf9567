namespace Lorrara.EVDERIX.Cancela.ToledoPcLink6
{
    /// <summary>
    /// Board address and the output (Saida) and input (Entrada) bit numbers, which default to 0.
    /// </summary>
    public class Config
	{
		public int Saida { set; get; }
		/// <summary>
		/// Default address used until a configuration is set.
		/// </summary>
		private string _ip = "127.0.0.1";
		public string Ip
		{
			set { _ip = value; }
			get { return _ip; }
		}
		public int Entrada { set; get; }
	}
}
