// Stand-in for the AMQP 1.0 broker the service's AMQP receiver connects to: AMQPNetLite's listener with
// SASL PLAIN, holding the request and response queues of the named devices in memory.
using Amqp;
using Amqp.Listener;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace AmqpBroker
{
    public class Broker : IDisposable
    {
        private readonly ContainerHost host;

        /// <summary>Serves the queues jms.queue.device.{name}_REQUEST and _RESPONSE of every name given.</summary>
        public Broker(int port, string user, string password, params string[] names)
        {
            host = new ContainerHost(new Address("amqp://127.0.0.1:" + port));
            host.Listeners[0].SASL.EnablePlainMechanism(user, password);
            foreach (var name in names)
                foreach (var suffix in new[] { "_REQUEST", "_RESPONSE" })
                {
                    var queue = new Queue();
                    host.RegisterMessageProcessor("jms.queue.device." + name + suffix, queue);
                    host.RegisterMessageSource("jms.queue.device." + name + suffix, queue);
                }
            host.Open();
        }

        public void Dispose()
        {
            host.Close();
        }

        /// <summary>A queue: messages sent to its address wait there until a receiver takes them.</summary>
        private class Queue : IMessageProcessor, IMessageSource
        {
            private readonly BlockingCollection<Message> messages = new BlockingCollection<Message>();

            public int Credit { get { return 100; } }

            public void Process(MessageContext messageContext)
            {
                // A copy: the received message shares the connection's buffer, which is reused.
                messages.Add(Message.Decode(messageContext.Message.Encode()));
                messageContext.Complete();
            }

            public Task<ReceiveContext> GetMessageAsync(ListenerLink link)
            {
                return Task.Run(() =>
                {
                    var message = messages.Take();
                    if (!link.IsClosed)
                        return new ReceiveContext(link, message);
                    // The receiver that asked has gone: the message waits for the next one.
                    messages.Add(message);
                    return null;
                });
            }

            public void DisposeMessage(ReceiveContext receiveContext, DispositionContext dispositionContext)
            {
                dispositionContext.Complete();
            }
        }

        /// <summary>
        /// `AmqpBroker.exe broker PORT USER PASSWORD NAME...` serves the queues;
        /// `AmqpBroker.exe send amqp://USER:PASSWORD@127.0.0.1:PORT NAME CONTENT_JSON` sends one request and prints the reply.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length >= 5 && args[0] == "broker")
            {
                using (new Broker(int.Parse(args[1]), args[2], args[3], System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(args, 4))))
                {
                    Console.WriteLine("AMQP broker on 127.0.0.1:" + args[1]);
                    Thread.Sleep(Timeout.Infinite);
                }
            }
            if (args.Length == 4 && args[0] == "send")
            {
                Console.WriteLine(Client.Request(args[1], args[2], args[3], TimeSpan.FromSeconds(30)));
                return 0;
            }
            Console.Error.WriteLine("usage: AmqpBroker.exe broker PORT USER PASSWORD NAME... | send ADDRESS NAME CONTENT_JSON");
            return 1;
        }
    }
}
