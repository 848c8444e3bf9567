// Stand-in for an AMQP client of the service: sends one request to a device queue and waits for its reply.
using Amqp;
using Amqp.Framing;
using Amqp.Types;
using Newtonsoft.Json;
using System;

namespace AmqpBroker
{
    public static class Client
    {
        /// <summary>Sends `content` (the request's JSON) to jms.queue.device.{name}_REQUEST; returns the reply's body as JSON, or null.</summary>
        public static string Request(string address, string name, string content, TimeSpan timeout)
        {
            // No ambient transaction: the request is sent and accepted on its own, whatever the caller's thread holds.
            using (new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                var connection = new Connection(new Address(address));
                try
                {
                    var session = new Session(connection);
                    var capabilities = new Symbol[] { "queue" };
                    var sender = new SenderLink(session, "request", new Target { Address = "jms.queue.device." + name + "_REQUEST", Capabilities = capabilities }, null);
                    var receiver = new ReceiverLink(session, "response", new Source { Address = "jms.queue.device." + name + "_RESPONSE", Capabilities = capabilities }, null);
                    sender.Send(new Message { ApplicationProperties = new ApplicationProperties { Map = { ["content"] = content } } });
                    var reply = receiver.Receive(timeout);
                    if (reply == null)
                        return null;
                    receiver.Accept(reply);
                    return JsonConvert.SerializeObject(reply.Body is Map map ? ToDictionary(map) : reply.Body);
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        private static System.Collections.Generic.Dictionary<string, object> ToDictionary(Map map)
        {
            var result = new System.Collections.Generic.Dictionary<string, object>();
            foreach (var key in map.Keys)
                result[key.ToString()] = map[key];
            return result;
        }
    }
}
