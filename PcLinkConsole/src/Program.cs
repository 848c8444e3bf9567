/*
 * Picks the version 6 or 7 native binding from the arguments, turns the address string into a
 * handle with Seta_Ip, then prints the input port value or the result of setting one output bit;
 * failures print an ERROR line and exit with code 1.
 */
using System;

namespace PcLinkConsole
{
  class Program
  {
    static void Main(string[] args)
    {
      try {
        if (args == null || args.Length < 2) {
          WriteError("parameter not found");
          return;
        }

        if (args[0] != "I" && args[0] != "O") {
          WriteError("invalid parameter: " + args[0]);
          return;
        }

        bool isInput = args[0] == "I";
        string ipStr = args[1];
        int version;

        if (isInput)
          version = Int32.Parse(args[2]);
        else
          version = Int32.Parse(args[4]);

        int ip = 0;

        // A version other than 6 or 7 leaves ip at 0, and nothing is printed.
        if (version == 6)
          ip = InvokePcLink6.Seta_Ip(ipStr);
        else if (version == 7)
          ip = InvokePcLink7.Seta_Ip(ipStr);

        if (isInput) {
          if (version == 6)
            Console.WriteLine(InvokePcLink6.DIO_InPort(ip));
          else if (version == 7)
            Console.WriteLine(InvokePcLink7.DIO_InPort(ip));

          return;
        }

        int saida;

        if (!Int32.TryParse(args[2], out saida)) {
          WriteError("invalid parameter saida: " + args[2]);
          return;
        }

        int estado;

        if (!Int32.TryParse(args[3], out estado)) {
          WriteError("invalid parameter estado: " + args[3]);
          return;
        }

        if (version == 6)
          Console.WriteLine(InvokePcLink6.DIO_OutBit(ip, saida, estado));
        else if (version == 7)
          Console.WriteLine(InvokePcLink7.DIO_OutBit(ip, saida, estado));
      } catch (Exception ex) {
        WriteError(ex.Message);
      }
    }

    private static void WriteError(string message)
    {
      Console.WriteLine("ERROR: {0}", message);
      // Exit ends the process here, so the returns that follow WriteError calls never run.
      Environment.Exit(1);
    }
  }
}
