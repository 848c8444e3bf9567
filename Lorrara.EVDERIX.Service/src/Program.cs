/*
 * Runs either as a Windows service or, when the parsed options ask for it, as a console program
 * that waits for Ctrl+C, and both paths go through Start and Stop. Start scans Lib for module
 * DLLs, hosts RemoteImpl on a SOAP and a REST endpoint with size limits lifted, wraps every
 * operation in BasicAuthorization before opening the host, and may start an AMQP receiver. Stop
 * closes the host, cleans up the AMQP connection and calls done on every device of every module,
 * logging each failure and going on. The static host and amqp fields carry what Start opened over
 * to Stop.
 */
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
using System.ServiceModel.Dispatcher;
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
            // Options are parsed first because Opcoes.Instance decides the run mode and the use of
            // AMQP; WithParsed assigns it only when parsing succeeds.
            Parser.Default.ParseArguments<Opcoes>(args).WithParsed(o => Opcoes.Instance = o);
            // Relative paths used later then resolve beside the executable, not wherever the
            // process was launched from.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Logger.Start();

            // Without the run-as-program option, ServiceBase.Run hands control to the service
            // manager, which then calls OnStart and OnStop.
            if (!Opcoes.Instance.ExecutarComoPrograma)
            {
                ServiceBase.Run(new Program { ServiceName = "EVDERIX" });
                return;
            }

            var stopped = new ManualResetEvent(false);
            // Setting Cancel keeps Ctrl+C from ending the process at once, so WaitOne returns and
            // Stop still runs.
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
            // Every DLL in the Lib folder beside the executable is offered to the module factory;
            // Directory.GetFiles throws when that folder is missing, so Start fails before any
            // endpoint exists.
            factory.Scan(Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lib"), "*.dll"));
            // The message is chosen by the count of active users at the moment the event fires.
            factory.FirstUserChanged += () =>
                Logger.Log(UsuarioController.UsuariosAtivos.Count > 0 ? "Autenticação de usuários ativada" : "Autenticação de usuários desativada");

            host = new ServiceHost(typeof(RemoteImpl));
            // Message size, buffer and reader quotas are raised to int.MaxValue so that large
            // requests and replies are not cut off by the binding's default limits.
            var soap = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            soap.ReaderQuotas.MaxArrayLength = int.MaxValue;
            soap.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            host.AddServiceEndpoint(typeof(RemoteProcess.IRemoteProcess), soap, ConfigurationManager.AppSettings["SoapAddress"]);

            // RawContentTypeMapper makes this endpoint hand over every body as a raw stream,
            // whatever its content type.
            var rest = new WebHttpBinding { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue, ContentTypeMapper = new RawContentTypeMapper() };
            rest.ReaderQuotas.MaxArrayLength = int.MaxValue;
            rest.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            host.AddServiceEndpoint(typeof(IRemoteImplRest), rest, ConfigurationManager.AppSettings["RestAddress"])
                .Behaviors.Add(new WebHttpBehavior());

            // This must come before Open: dispatch behaviors are applied while the host opens, so
            // a BasicAuthorization added afterwards would never wrap its operation.
            foreach (var endpoint in host.Description.Endpoints)
                BasicAuthorization.Apply(endpoint);
            host.Open();
            foreach (var endpoint in host.Description.Endpoints)
                Logger.Log("Endpoint: " + endpoint.Address.Uri);

            // The receiver is started and not awaited, so Start returns while it keeps running.
            if (Opcoes.Instance.ConnectToAMQP)
            {
                amqp = new AMQPConnection();
                amqp.StartReceiverAsync();
            }
        }

        public static void Stop()
        {
            // A failing Close is only logged, so AMQP and the devices are still shut down.
            try { host?.Close(); } catch (Exception ex) { Logger.Log("Program", "Stop", ex); }
            if (amqp != null)
            {
                // The static flag is set before Cleanup.
                AMQPConnection.shuttingDown = true;
                amqp.Cleanup();
            }
            foreach (var module in ModuleFactory.GetInstance().ListModules)
                foreach (var device in module.getDevices().Values)
                {
                    // Each device is ended inside its own try, so one failure does not leave the
                    // remaining devices running.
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
            // Every content type maps to Raw, including JSON and XML.
            return WebContentFormat.Raw;
        }
    }

    /// <summary>
    /// Once a user exists, every call must carry HTTP Basic credentials that CustomUserNameValidator accepts; else
    /// it is answered 401. (Mono's WCF calls neither a custom validator for transport Basic nor a
    /// ServiceAuthorizationManager, so the check wraps each operation.)
    /// </summary>
    class BasicAuthorization : IOperationBehavior, IOperationInvoker
    {
        /// <summary>
        /// The dispatcher's own invoker, which this one calls once a request is authorized;
        /// returnType, taken from the operation's method, decides the shape of the 401 reply.
        /// </summary>
        private IOperationInvoker invoker;
        private Type returnType;

        /// <summary>
        /// A new instance per operation is needed because each instance holds that one operation's
        /// invoker and return type.
        /// </summary>
        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (var operation in endpoint.Contract.Operations)
                operation.Behaviors.Add(new BasicAuthorization());
        }

        private static bool Authorized()
        {
            // With no active users, authentication is off and every call passes.
            if (UsuarioController.UsuariosAtivos.Count == 0)
                return true;

            object property;
            // A message that carries no HTTP request property yields a null header and is
            // therefore refused.
            var header = OperationContext.Current.IncomingMessageProperties.TryGetValue(HttpRequestMessageProperty.Name, out property)
                ? ((HttpRequestMessageProperty)property).Headers["Authorization"] : null;
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return false;
            try
            {
                // Substring(6) drops "Basic "; the decoded text is split at the first colon only,
                // so "user:pa:ss" gives the user "user" and the password "pa:ss". Base64 that
                // cannot be decoded throws and is refused below.
                var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(new[] { ':' }, 2);
                // The validator signals rejection by throwing; any exception here denies the call.
                new CustomUserNameValidator().Validate(credentials[0], credentials.Length > 1 ? credentials[1] : "");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            if (Authorized())
                return invoker.Invoke(instance, inputs, out outputs);

            // The status and WWW-Authenticate header together let an HTTP client ask for Basic
            // credentials and retry.
            WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.Unauthorized;
            WebOperationContext.Current.OutgoingResponse.Headers["WWW-Authenticate"] = "Basic realm=\"EVDERIX\"";
            // The wrapped operation never ran, so there are no out values.
            outputs = new object[0];
            var error = XMLTools.createErrorResponse("Usuário não autorizado");
            // The error reply is shaped to the operation's declared return type: a raw stream, an
            // XmlElement, or otherwise a DataResponse.
            if (returnType == typeof(Stream))
                return new MemoryStream(error);
            if (returnType == typeof(System.Xml.XmlElement))
                return XMLTools.GetXMLFromBytes(error).DocumentElement;
            return new RemoteProcess.DataResponse { data = error };
        }

        public object[] AllocateInputs() { return invoker.AllocateInputs(); }

        /// <summary>
        /// Only the synchronous path is served; IsSynchronous returning true makes the dispatcher
        /// call Invoke.
        /// </summary>
        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state) { throw new NotSupportedException(); }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result) { throw new NotSupportedException(); }

        public bool IsSynchronous { get { return true; } }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // The existing invoker is kept before this instance replaces it, so that authorized
            // calls still reach the operation.
            invoker = dispatchOperation.Invoker;
            returnType = operationDescription.SyncMethod.ReturnType;
            dispatchOperation.Invoker = this;
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters) { }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation) { }

        public void Validate(OperationDescription operationDescription) { }
    }
}
