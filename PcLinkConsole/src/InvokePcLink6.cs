/*
 * Declares PClink6.dll native entry points, found by the default DLL search, for selecting a
 * device and reading or writing digital I/O.
 */
using System.Runtime.InteropServices;

namespace PcLinkConsole
{
  public class InvokePcLink6
  {
    #pragma warning disable

    [DllImport("PClink6.dll")]
    static internal extern int Seta_Ip(string IPStr);

    [DllImport("PClink6.dll")]
    static internal extern int DIO_InPort(int Ip);

    [DllImport("PClink6.dll")]
    public static extern int DIO_OutBit(int Nip, int Saida, int Estado);
  }
}
