/*
 * Mirrors the version 6 declarations but binds to PClink7.dll.
 */
using System.Runtime.InteropServices;

namespace PcLinkConsole
{
  public class InvokePcLink7
  {
    #pragma warning disable

    /// <summary>
    /// Because this is an absolute path, the first call throws DllNotFoundException unless the DLL
    /// sits exactly there.
    /// </summary>
    [DllImport("C:\\Program Files (x86)\\Toledo do Brasil\\PCLINK 7\\PClink7.dll")]
    static internal extern int Seta_Ip(string IPStr);

    [DllImport("C:\\Program Files (x86)\\Toledo do Brasil\\PCLINK 7\\PClink7.dll")]
    static internal extern int DIO_InPort(int Ip);

    [DllImport("C:\\Program Files (x86)\\Toledo do Brasil\\PCLINK 7\\PClink7.dll")]
    public static extern int DIO_OutBit(int Nip, int Saida, int Estado);
  }
}
