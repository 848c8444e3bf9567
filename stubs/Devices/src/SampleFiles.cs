// Stand-in: the instrument behind 033 (generic sample reader), which writes one XML result file per sample into
// its folder, in its own namespace.
using System;
using System.IO;
using System.Security;

namespace Devices
{
    public class SampleFiles : IDisposable
    {
        public readonly string Folder;

        public SampleFiles(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
        }

        /// <summary>args: folder, then sample id and umidade pairs to write</summary>
        public static IDisposable Start(string[] args)
        {
            var files = new SampleFiles(args[0]);
            for (int i = 1; i + 1 < args.Length; i += 2)
                files.Write(args[i], args[i + 1]);
            return files;
        }

        /// <summary>Writes the result file of one sample and returns its path.</summary>
        public string Write(string id, string umidade)
        {
            var file = Path.Combine(Folder, "resultado_" + id + ".xml");
            File.WriteAllText(file, string.Format("<?xml version=\"1.0\"?>\n<Resultados xmlns=\"urn:medidor:resultados\">" +
                "<Amostra><Id>{0}</Id><Umidade>{1}</Umidade></Amostra></Resultados>\n", SecurityElement.Escape(id), SecurityElement.Escape(umidade)));
            return file;
        }

        public void Dispose() { }
    }
}
