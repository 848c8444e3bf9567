using CommandLine;
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX.Service.AMQP;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.ServiceProcess;
using System.Text;
using System.Threading;

namespace Lorrara.EVDERIX.Service
{
    /// <summary>
    /// The EVDERIX service: loads the driver modules from Lib/ and serves them over SOAP, REST/JSON and AMQP.
    /// </summary>
    public class Program : ServiceBase
    {
        private static ServiceHost host;
        private static AMQPConnection amqp;

        public static void Main(string[] args)
        {
            Parser.Default.ParseArguments<Opcoes>(args).WithParsed(o => Opcoes.Instance = o);
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Logger.Start();

            if (!Opcoes.Instance.ExecutarComoPrograma)
            {
                ServiceBase.Run(new Program { ServiceName = "EVDERIX" });
                return;
            }

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopped.Set(); };
            Start();
            Console.WriteLine("EVDERIX em execução. Ctrl+C para parar.");
            stopped.WaitOne();
            Stop();
        }

        protected override void OnStart(string[] args) { Start(); }

        protected override void OnStop() { Stop(); }

        public static void Start()
        {
            var factory = ModuleFactory.GetInstance();
            factory.Scan(Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lib"), "*.dll"));
            factory.FirstUserChanged += () =>
                Logger.Log(UsuarioController.UsuariosAtivos.Count > 0 ? "Autenticação de usuários ativada" : "Autenticação de usuários desativada");

            host = new ServiceHost(typeof(RemoteImpl));
            var soap = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            soap.ReaderQuotas.MaxArrayLength = int.MaxValue;
            soap.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            host.AddServiceEndpoint(typeof(RemoteProcess.IRemoteProcess), soap, ConfigurationManager.AppSettings["SoapAddress"]);

            var rest = new WebHttpBinding { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue, ContentTypeMapper = new RawContentTypeMapper() };
            rest.ReaderQuotas.MaxArrayLength = int.MaxValue;
            rest.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            host.AddServiceEndpoint(typeof(IRemoteImplRest), rest, ConfigurationManager.AppSettings["RestAddress"])
                .Behaviors.Add(new WebHttpBehavior());

            host.Authorization.ServiceAuthorizationManager = new BasicAuthorizationManager();
            host.Open();
            foreach (var endpoint in host.Description.Endpoints)
                Logger.Log("Endpoint: " + endpoint.Address.Uri);

            if (Opcoes.Instance.ConnectToAMQP)
            {
                amqp = new AMQPConnection();
                amqp.StartReceiverAsync();
            }
        }

        public static void Stop()
        {
            try { host?.Close(); } catch (Exception ex) { Logger.Log("Program", "Stop", ex); }
            if (amqp != null)
            {
                AMQPConnection.shuttingDown = true;
                amqp.Cleanup();
            }
            foreach (var module in ModuleFactory.GetInstance().ListModules)
                foreach (var device in module.getDevices().Values)
                {
                    try { device.done(); } catch (Exception ex) { Logger.Log("Program", "Stop", ex); }
                }
        }
    }

    /// <summary>
    /// Hands every REST body on as a raw stream, as GetJson expects.
    /// </summary>
    class RawContentTypeMapper : WebContentTypeMapper
    {
        public override WebContentFormat GetMessageFormatForContentType(string contentType)
        {
            return WebContentFormat.Raw;
        }
    }

    /// <summary>
    /// Once a user exists, every call must carry HTTP Basic credentials that CustomUserNameValidator accepts.
    /// </summary>
    class BasicAuthorizationManager : ServiceAuthorizationManager
    {
        protected override bool CheckAccessCore(OperationContext operationContext)
        {
            if (UsuarioController.UsuariosAtivos.Count == 0)
                return true;

            object property;
            var header = operationContext.RequestContext.RequestMessage.Properties.TryGetValue(HttpRequestMessageProperty.Name, out property)
                ? ((HttpRequestMessageProperty)property).Headers["Authorization"] : null;
            if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(new[] { ':' }, 2);
                    new CustomUserNameValidator().Validate(credentials[0], credentials.Length > 1 ? credentials[1] : "");
                    return true;
                }
                catch (Exception)
                {
                }
            }
            throw new WebFaultException(System.Net.HttpStatusCode.Unauthorized);
        }
    }
}
