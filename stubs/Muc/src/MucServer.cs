// Stand-in for the MUC web service (the update server of MKR): it lists the products of a group from a folder that
// the run supplies, <folder>/<group>/<product>/<environment>/<version>/ holding that version's files (the newest
// version is the one offered, the folder is its repository), and records the status reports it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using CommonsUpdate.WSMucService;

namespace Muc
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class MucServer : IMucService, IDisposable
    {
        private readonly string folder;
        private readonly ServiceHost host;

        /// <summary>The reports received: user, group, product, environment, version, status, log.</summary>
        public readonly List<string[]> Reports = new List<string[]>();

        public string Url { get; private set; }

        public MucServer(int port, string folder)
        {
            this.folder = folder;
            Url = "http://127.0.0.1:" + port + "/muc";
            host = new ServiceHost(this, new Uri(Url));
            host.AddServiceEndpoint(typeof(IMucService), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, "");
            host.Open();
        }

        public produtoFacede[] getProdutos(string usuario, int grupo)
        {
            var dir = Path.Combine(folder, grupo.ToString());
            if (!Directory.Exists(dir))
                return new produtoFacede[0];
            return Directory.GetDirectories(dir).Select(p => new produtoFacede
            {
                nome = Path.GetFileName(p),
                programType = programType.ONLINE,
                ambientes = Directory.GetDirectories(p).Select(a =>
                {
                    var versao = Directory.GetDirectories(a).OrderBy(v => new Version(Path.GetFileName(v))).LastOrDefault();
                    return new ambienteProdutoFacade { nmAmbiente = Path.GetFileName(a), versaoRepositorio = Path.GetFileName(versao), caminhoRepositorio = versao };
                }).ToArray()
            }).ToArray();
        }

        public void setStatusAmbiente(string usuario, int grupo, string produto, string ambiente, string versao, statusAplicacao status, string log)
        {
            lock (Reports)
                Reports.Add(new[] { usuario, grupo.ToString(), produto, ambiente, versao, status.ToString(), log });
            Console.WriteLine("status " + grupo + "/" + produto + "/" + ambiente + " " + versao + ": " + status);
        }

        public void Dispose()
        {
            host.Abort();
        }

        public static void Main(string[] args)
        {
            using (var server = new MucServer(args.Length > 1 ? int.Parse(args[1]) : 8096, args[0]))
            {
                Console.WriteLine("MUC stand-in: " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
