/*
 * Connection settings passed to the PcLink console: ip, porta defaulting to 502, and VersaoPcLink
 * defaulting to 6.
 */
using System;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6
{
	public class Config
	{
		private String ip = "localhost";
		private UInt16 porta = 502;
		public int VersaoPcLink { get; set; } = 6;

		public String Ip
		{
			get { return ip; }
			set { ip = value; }
		}

	    public UInt16 Porta
		{
			get { return porta; }
			set { porta = value; }
		}
	}
}
