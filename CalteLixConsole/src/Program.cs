/*
 * Takes the image path from the first argument, initializes the engine, loads the image and passes
 * its height, width, line width and buffer to ReadLicense, then prints the result. A load or read
 * failure prints an error and exits with code 1, while an initialization failure or any exception
 * exits with code 0 and no message.
 */
using System;
using CalteLix;

namespace CalteLixConsole
{
    class Program
    {
        static volatile Engine lpr = new Engine();

        static void Main(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                // WriteError ends the process, so the return below it is never reached.
                WriteError("parameter not found");
                return;
            }

            var path = args[0];

            try
            {
                EngineError resultadoError = lpr.Initialize();

                if (resultadoError == EngineError.SLPR_OK)
                {
                    Image imagem = new Image();
                    License license = new License();

                    resultadoError = imagem.LoadImage(path);

                    if (resultadoError != EngineError.SLPR_OK)
                    {
                        WriteError(string.Format("Problema na leitura da imagem fornecida. Erro: {0}", resultadoError));
                        return;
                    }

                    resultadoError = lpr.ReadLicense(imagem.Height, imagem.Width, imagem.LineWidth, imagem.Buffer, ref license);

                    if (resultadoError != EngineError.SLPR_OK)
                    {
                        WriteError(string.Format("Problema na identificação da placa a partir da imagem fornecida. Erro: {0}", resultadoError));
                        return;
                    }

                    // Spaces are stripped, so a decorated value "ABC 1234" prints as "PLACA:
                    // ABC1234".
                    Console.WriteLine("PLACA: {0}", license.DecoratedLicense.Replace(" ", ""));
                }

                // Reached only after a printed result or a failed initialization, since every
                // WriteError call exits first.
                lpr.Terminate();
                Environment.Exit(0);
            }
            catch
            {
                Environment.Exit(0);
            }
        }

        private static void WriteError(string message)
        {
            Console.WriteLine("ERROR: {0}", message);
            Environment.Exit(1);
        }
    }
}
