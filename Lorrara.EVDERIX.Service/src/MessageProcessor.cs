/*
 * Handles one AMQP request: it runs the command described in the message's "content" application
 * property through ModuleFactory and sends the result on a new connection to the request's
 * destination with "_REQUEST" replaced by "_RESPONSE". ProcessMessage owns the connection, session
 * and sender and closes them after sending. ExecuteCommand turns any failure into a reply carrying
 * "hasException" rather than throwing.
 */
using Amqp;
using Amqp.Framing;
using Amqp.Sasl;
using Amqp.Types;
using Lorrara.EVDERIX.Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace Lorrara.EVDERIX.Service.AMQP
{
    class MessageProcessor
    {

        /// <summary>
        /// As async void, callers cannot await this or see its failures, so every exception is
        /// caught below and logged.
        /// </summary>
        internal async void ProcessMessage(string destination, Message message, Address address)
        {
            try
            {
                // Criar connection para poder enviar a mensagem de resposta
                var connection = await new ConnectionFactory().CreateAsync(address).ConfigureAwait(false);
                // Obs "_RESPONSE"
                var target = new Target { Address = destination.Replace("_REQUEST", "_RESPONSE"), Dynamic = false, Capabilities = new Symbol[] { new Symbol("queue") } };

                var session = ((IConnection)connection).CreateSession();
                var sender = session.CreateSender("sender-link", target, null);

                if (Opcoes.Instance.TraceAMQPEvents)
                {
                    // Trace settings are static in the AMQP library, so frame tracing then applies
                    // to every connection in the process.
                    Trace.TraceLevel = TraceLevel.Frame;
                    Trace.TraceListener = delegate (TraceLevel l, string f, object[] a) { Logger.Log(String.Format(f, a), System.Diagnostics.EventLogEntryType.Information); };
                }

                var resp = ExecuteCommand(message);
                sender.Send(resp);

                // Finalizando conexões
                sender.Close();
                session.Close();
                connection.Close();
            }
            catch (Exception e)
            {
                Logger.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        private Message ExecuteCommand(Message message)
        {
            try
            {
                // Expects a DescribedMap whose "content" holds a JSON string; any other shape
                // throws and yields the error reply.
                var map = ((DescribedMap)message.ApplicationProperties).Map;

                // Obter objeto que contém os dados obrigatórios (Módulo, Dispositivo, código do comando)
                dynamic content = map["content"];
                dynamic obj = JsonConvert.DeserializeObject(content);

                string deviceId = obj.device != null ? obj.device.deviceId : null;
                string moduleId = obj.module != null ? obj.module.moduleId : null;
                string commandName = obj.name;

                JObject parameters = obj.parameters;

                Dictionary<string, string> paramsXml = null;
                if (obj.parameters != null)
                    paramsXml = JsonConvert.DeserializeObject<Dictionary<string, string>>(obj.parameters.ToString());
                // Adds the device id as "device_id", creating the dictionary when no parameters
                // came and overwriting any same-named parameter.
                if (deviceId != null)
                    (paramsXml = paramsXml ?? new Dictionary<string, string>())["device_id"] = deviceId;

                var results = ModuleFactory.GetInstance().Execute(moduleId, commandName, XMLTools.GetParamXml(paramsXml));

                // Only GET_RESOURCES results are read as UTF-8 XML and converted to JSON.
                if (commandName == "GET_RESOURCES")
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(Encoding.UTF8.GetString(results));
                    return new Message(JSONTools.XmlToJSON(xmlDoc));
                }
                else
                {
                    return new Message(XMLTools.GetResults(results));
                }
            }
            catch (Exception e)
            {
                // The error reply keeps the exception message under the "hasException" key.
                var dict = new Dictionary<string, string>();
                dict.Add("hasException", e.Message);

                return new Message(dict);
            }
        }

    }
}
