using LicenceControl.Entity;
using LicenceControl.Tools;
using Lorrara.EVDERIX;
using Lorrara.EVDERIX.Lib;
using Devices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EVDERIX.Tests.Support
{
    /// <summary>
    /// Loads built driver modules from out/EVDERIX/Lib the way the service does, and runs their actions
    /// through ModuleFactory. Tests run in a fresh working folder (config.xml lives there), with the
    /// licence configured to ask the MUS stand-in, which refuses.
    /// </summary>
    public static class Modules
    {
        public static readonly string Root = FindRoot();
        public static readonly string Lib = Path.Combine(Root, "out", "EVDERIX", "Lib");
        public static readonly string WorkDir = Path.Combine(Path.GetTempPath(), "evderix-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly MusServer Mus = new MusServer(FreePort());

        static Modules()
        {
            Directory.CreateDirectory(WorkDir);
            Directory.SetCurrentDirectory(WorkDir);
            WriteLicenceConfig(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath));
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "EVDERIX.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>Writes licc.info into the folder of the program that checks the licence.</summary>
        public static void WriteLicenceConfig(string folder)
        {
            var config = new Configuracao { ChaveLicenca = "TESTE", NmProduto = "EVDERIX", CdEmpresa = 1, Login = "teste", Senha = "teste", UrlMus = Mus.Url };
            CriptoUtil.CryptoToFile(Path.Combine(folder, "licc.info"), Util.LoadXmlFromObject(config).OuterXml);
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Waits up to the given time for a stand-in or program to reach a state; the caller then asserts on it.</summary>
        public static void Until(Func<bool> condition, int milliseconds = 3000)
        {
            for (var end = DateTime.Now.AddMilliseconds(milliseconds); !condition() && DateTime.Now < end;)
                System.Threading.Thread.Sleep(20);
        }

        /// <summary>Scans the named module assemblies (file names in out/EVDERIX/Lib), as the service's start does.</summary>
        public static void Load(params string[] assemblies)
        {
            ModuleFactory.GetInstance().Scan(assemblies.Select(a => Path.Combine(Lib, a)).ToArray());
        }

        /// <summary>Runs an action with string parameters given as name, value pairs.</summary>
        public static Reply Execute(string moduleId, string action, params string[] nameValues)
        {
            var parameters = new Dictionary<string, string>();
            for (int i = 0; i < nameValues.Length; i += 2)
                parameters[nameValues[i]] = nameValues[i + 1];
            return new Reply(ModuleFactory.GetInstance().Execute(moduleId, action, XMLTools.GetParamXml(parameters)));
        }
    }

    /// <summary>A reply of the service: success with results, or error with its detail.</summary>
    public class Reply
    {
        public readonly XmlDocument Xml = new XmlDocument();
        public readonly string Text;

        public Reply(byte[] data)
        {
            Text = Encoding.UTF8.GetString(data);
            Xml.LoadXml(Text);
        }

        public bool Success { get { return Xml.DocumentElement.Name == "success"; } }

        public string Error { get { return Xml.DocumentElement.Name == "error" ? Xml.DocumentElement.InnerText : null; } }

        /// <summary>The value of a result; fails the test when the reply is an error or has no such result.</summary>
        public string this[string name]
        {
            get
            {
                Assert.True(Success, Text);
                var node = Xml.SelectSingleNode("/success/content/result[@name='" + name + "']");
                Assert.True(node != null, "no result " + name + " in " + Text);
                return node.InnerText;
            }
        }
    }
}
