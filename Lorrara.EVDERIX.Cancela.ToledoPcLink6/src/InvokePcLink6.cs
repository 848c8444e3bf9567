/*
 * Declares entry points of the native PClink6.dll as static extern methods. The DLL must be
 * loadable from the process search path when a method is first called, or a DllNotFoundException
 * is thrown. Each method binds by its own name with the platform's default calling convention, and
 * string arguments are marshalled as ANSI.
 */
using System.Runtime.InteropServices;

namespace Lorrara.EVDERIX.Cancela.ToledoPcLink6
{

	public class InvokePcLink6
	{

        [DllImport("PClink6.dll")]
        internal static extern int W9091Serial(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern int Select_Canal(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern void Close_Canal(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern void Deleta_Canal(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern int Update_Canal(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern string Gross_Canal(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern string Net_Canal(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern string Tare_Canal(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern string Estado_EmMovimento(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern void ProgSerial(int Canal, int Baud, int Dados, int Paridade, int Stop);
        [DllImport("PClink6.dll")]
        internal static extern float Gross_Canal_Float(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern float Net_Canal_Float(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern float Tare_Canal_Float(int Canal);
        [DllImport("PClink6.dll")]
        internal static extern string Tag_Canal(int Canal);

        /// <summary>
        /// The Worker passes Config.Ip here and keeps the returned int in NumPlacaFirex, which it
        /// then passes as the first argument to the DIO calls.
        /// </summary>
        [DllImport("PClink6.dll")]
        internal static extern int Seta_Ip(string IPStr);
        [DllImport("PClink6.dll")]
        internal static extern int W9091(int Ip, string Canal);
        [DllImport("PClink6.dll")]
        internal static extern int WMarkTrace(int Ip, string Canal);
        [DllImport("PClink6.dll")]
        internal static extern void DIO_OutPort(int Ip, int Palavra);
        /// <summary>
        /// Public, unlike the others. The Worker calls it with Estado 0 and then 1, and stores each
        /// return in Status.
        /// </summary>
        [DllImport("PClink6.dll")]
        public static extern int DIO_OutBit(int Nip, int Saida, int Estado);
        /// <summary>
        /// The Worker treats -1 as a failed read.
        /// </summary>
        [DllImport("PClink6.dll")]
        internal static extern int DIO_InPort(int Ip);
    }
}
