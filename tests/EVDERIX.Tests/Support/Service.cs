using Lorrara.EVDERIX.RemoteProcess;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using Lorrara.EVDERIX.Lib;

namespace EVDERIX.Tests.Support
{
    /// <summary>
    /// The service program started as the README says (`mono Lorrara.EVDERIX.Service.exe --asProgram`), from a copy
    /// of out/EVDERIX with the given modules in Lib/, its endpoints moved to a free port, its licence asking the
    /// MUS stand-in.
    /// </summary>
    public class Service : IDisposable
    {
        public readonly string Dir = Path.Combine(Modules.WorkDir, "service-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        public readonly string Rest, Soap;
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();

        public Service(string[] modules, params string[] args)
        {
            var built = Path.Combine(Modules.Root, "out", "EVDERIX");
            Directory.CreateDirectory(Path.Combine(Dir, "Lib"));
            // Files whose names start with "config" are left out, so the copy starts without
            // stored module configuration. The .exe.config starts with the program name and is
            // copied.
            foreach (var file in Directory.GetFiles(built).Where(f => !Path.GetFileName(f).StartsWith("config")))
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            // Only the listed modules go into Lib/, so the service loads just those.
            foreach (var module in modules)
                File.Copy(Path.Combine(Modules.Lib, module), Path.Combine(Dir, "Lib", module));
            Modules.WriteLicenceConfig(Dir);

            var port = Modules.FreePort();
            var config = Path.Combine(Dir, "Lorrara.EVDERIX.Service.exe.config");
            // Only a literal "localhost:8090" is rewritten. If the config lacks it, the service
            // keeps that port while Rest and Soap point at the new one.
            File.WriteAllText(config, File.ReadAllText(config).Replace("localhost:8090", "localhost:" + port));
            Rest = "http://localhost:" + port + "/EVDERIX/rest";
            Soap = "http://localhost:" + port + "/EVDERIX/soap";

            var start = new ProcessStartInfo("mono", "Lorrara.EVDERIX.Service.exe --asProgram " + string.Join(" ", args))
            { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            process = Process.Start(start);
            // Handlers are attached before reading begins, so no early line is lost. The end of
            // each stream appends an empty line, since Data is then null.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Waits up to 60 s for the startup line, stopping early if the process exits. Without
            // that line it throws with everything printed so far.
            Modules.Until(() => Output.Contains("EVDERIX em execução") || process.HasExited, 60000);
            if (!Output.Contains("EVDERIX em execução"))
                throw new Exception("service did not start:\n" + Output);
        }

        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>An HTTP call to the REST endpoint: status code and body.</summary>
        public Tuple<int, string> Http(string method, string path, string user = null, string password = null, string body = null, string contentType = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(Rest + path);
            request.Method = method;
            if (user != null)
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            // Only with a body are a content type and request stream set, so a bodyless GET sends
            // none.
            if (body != null)
            {
                request.ContentType = contentType;
                var bytes = Encoding.UTF8.GetBytes(body);
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            // Non-2xx statuses arrive as a WebException that carries the response, so the status
            // and body are still returned. Failures with no response, such as a refused
            // connection, propagate.
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { response = (HttpWebResponse)ex.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return Tuple.Create((int)response.StatusCode, reader.ReadToEnd());
        }

        /// <summary>A SOAP IRemoteProcess.execute call, with HTTP Basic credentials when a user is given.</summary>
        public Reply Execute(string resourceId, string action, Dictionary<string, string> parameters, string user = null, string password = null)
        {
            var factory = new ChannelFactory<IRemoteProcess>(new BasicHttpBinding(), new EndpointAddress(Soap));
            try
            {
                var channel = factory.CreateChannel();
                // The scope makes OperationContext.Current belong to this channel, so the
                // Authorization header goes on this call.
                using (new OperationContextScope((IContextChannel)channel))
                {
                    if (user != null)
                    {
                        var property = new HttpRequestMessageProperty();
                        property.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
                        OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = property;
                    }
                    var response = channel.execute(new DataRequest { id = "1", resourceId = resourceId, action = action, data = XMLTools.GetParamXml(parameters) });
                    return new Reply(response.data);
                }
            }
            finally
            {
                // Abort in finally tears the factory down even when the call faulted, where Close
                // could throw.
                factory.Abort();
            }
        }

        public void Dispose()
        {
            // Errors are ignored, so a service that already exited does not fail disposal.
            try { process.Kill(); process.WaitForExit(5000); } catch { }
        }
    }
}
