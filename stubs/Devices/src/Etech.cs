// Stand-in: the Etech antenna server that 009 reaches through Prc1070_Dll (stubs/Prc1070). LER reads the plate on the
// tag at the antenna, GRAVAR writes a plate for a process, FINALIZAR ends the process that was written.
using System;

namespace Devices
{
    public class Etech : LineDevice
    {
        /// <summary>Plate on the tag at the antenna; null when no tag is there.</summary>
        public string Placa { get; set; }

        /// <summary>Process code of the last write that is not yet finished, else null.</summary>
        public string Processo { get; private set; }

        public Etech(int port, string placa = null) : base(port)
        {
            Placa = placa;
        }

        /// <summary>args: port [plate]</summary>
        public static IDisposable Start(string[] args)
        {
            return new Etech(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
        }

        protected override string Answer(string command)
        {
            var words = command.Split(new[] { ' ' }, 3);
            switch (words[0])
            {
                case "STATUS":
                    return "OK";
                case "LER":
                    return Placa ?? "";
                case "GRAVAR":
                    if (words.Length < 3 || words[2] == "") return "ERRO";
                    Processo = words[1];
                    Placa = words[2];
                    return "OK";
                case "FINALIZAR":
                    if (words.Length < 2 || words[1] != Processo) return "ERRO";
                    Processo = null;
                    return "OK";
            }
            return "ERRO";
        }
    }
}
