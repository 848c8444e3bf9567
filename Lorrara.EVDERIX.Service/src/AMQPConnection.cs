/*
 * Connects to an AMQP broker using settings read from Opcoes, attaches a receiver link to a queue
 * address built from the configured queue name, and passes each accepted message to a
 * MessageProcessor. StartReceiverAsync loops over connection attempts: the connection's open
 * callback builds a session, whose begin callback builds the receiver link, and the link's attach
 * callback starts delivery and signals a ManualResetEvent. Each attempt waits up to five seconds
 * for that signal, cleaning up and retrying on timeout or exception. Once linked, a closed
 * callback cleans up and restarts the receiver unless the static shuttingDown flag is set.
 */
using Amqp;
using Amqp.Framing;
using Amqp.Types;
using Lorrara.EVDERIX.Lib;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace Lorrara.EVDERIX.Service.AMQP
{
    class AMQPConnection
    {
        #region Fields
        /// <summary>
        /// Static, so it is shared by every instance; while true, a closed connection is not
        /// reconnected.
        /// </summary>
        public static bool shuttingDown = false;
        private Connection _connection;
        private Session _session;
        private ReceiverLink _receiver;
        /// <summary>
        /// Created once in the constructor and reused across every reconnect.
        /// </summary>
        private MessageProcessor msgProcessor;
        private AMQPBrokerInfo brokerInfo;
        private Address address;
        #endregion

        public AMQPConnection()
        {
            msgProcessor = new MessageProcessor();
        }

        #region Client API
        public async Task StartReceiverAsync()
        {
            // Validation also rebuilds brokerInfo from Opcoes, so it must run before any use of
            // brokerInfo. On failure every setting except the password is logged as JSON and the
            // method returns without connecting or scheduling a retry.
            if (ValidateAMQPConfig() == false)
            {
                var serializer = new JavaScriptSerializer();
                var json = serializer.Serialize(new
                {
                    brokerInfo.AMQPScheme,
                    brokerInfo.AMQPQueueName,
                    brokerInfo.AMQPHost,
                    brokerInfo.AMQPPort,
                    brokerInfo.AMQPUser
                });
                Logger.Log("Configurações de AMQP Broker inválidas: " + json, EventLogEntryType.Information);
                return;
            }
            // With queue name "abc" the address is "jms.queue.device.abc_REQUEST", the same string
            // onMessage passes to the processor.
            Source source = new Source()
            {
                Capabilities = new Symbol[] { "queue" },
                Address = "jms.queue.device." + brokerInfo.AMQPQueueName + "_REQUEST"
            };
            source.Durable = 2;
            source.Dynamic = false;

            // Opcional. Abilitar para fazer debug da conexão AMQP em Release
            //  de produção. Cuidar que o arquivo de log não cresça descontroladamente
            if (Opcoes.Instance.TraceAMQPEvents)
            {
                // These are static library settings, so once enabled, frame tracing stays on for
                // every later connection.
                Amqp.Trace.TraceLevel = Amqp.TraceLevel.Frame;
                Amqp.Trace.TraceListener = (l, f, a) => Logger.Log(string.Format(f, a), EventLogEntryType.Information);
            }

            // Set only from the attach callback and reset at the start of each attempt, so a
            // signal from an earlier attempt is not counted.
            var receiverLinked = new ManualResetEvent(false);

            ConnectionFactory _factory = new ConnectionFactory();
            address = new Address(brokerInfo.AMQPHost, brokerInfo.AMQPPort, brokerInfo.AMQPUser, brokerInfo.AMQPPassword, "/", brokerInfo.AMQPScheme.ToLower());
            
            bool success = false;

            // Built once and reused for every attempt's session; HandleMax is computed from the
            // factory that exists at this point, one below its per-session link limit.
            Begin dfltBegin = new Begin()
            {
                IncomingWindow = 2048,
                OutgoingWindow = 2048,
                HandleMax = (uint)(_factory.AMQP.MaxLinksPerSession - 1),
                NextOutgoingId = uint.MaxValue - 2
            };
            do
            {
                try
                {
                    receiverLinked.Reset();

                    // Cria a conexão AMQP
                    _connection = await _factory.CreateAsync(
                        address,
                        null,
                        (con, open) =>
                        {
                            _session = new Session((Connection)con, dfltBegin,
                                (sess, begin) =>
                                {
                                    _receiver = new ReceiverLink((Session)sess, "receiver-link", source,
                                        (link, attach) =>
                              {
                                  // If the broker's attach carries no source, nothing is signalled
                                  // and the wait below times out, forcing a retry.
                                  var peerSource = (Source)attach.Source;
                                  Logger.Log("Conectado a fila: " + peerSource?.Address, EventLogEntryType.Information);

                                  var receiver = (IReceiverLink)link;
                                  // Credit of 20 is restored automatically as messages are
                                  // settled; Start registers onMessage as the delivery handler.
                                  receiver.SetCredit(20, autoRestore: true);
                                  receiver.Start(20, onMessage);

                                  if (peerSource?.Address != null)
                                  {
                                      receiverLinked.Set();
                                  }
                              }
                                        );
                                }
                            );
                        }
                    ).ConfigureAwait(false);
                    // Blocks this thread for up to 5000 ms, since CreateAsync can finish before
                    // the nested session and link callbacks have run. A timeout retries at once,
                    // while an exception waits one second first.
                    success = receiverLinked.WaitOne(5000);
                    if (success == false)
                    {
                        Logger.Log("Timeout na conexão...", EventLogEntryType.Warning);
                        // Cria nova ConnectionFactory para eventual troca de configuracoes de AMQP
                        _factory = new ConnectionFactory();

                        // Fecha a conexão AMQP atual para tentarmos uma nova conexão caso exista algum
                        // problema nela
                        Cleanup();
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Log("Erro na conexão: " + ex.Message, EventLogEntryType.Error);
                    System.Threading.Thread.Sleep(1000);

                    // Fecha a conexão AMQP atual para tentarmos uma nova conexão caso exista algum
                    // problema nela
                    Cleanup();
                }
            } while (success == false);

            // Registered only after a successful link, so connections closed during the retry loop
            // do not trigger this handler.
            _connection.AddClosedCallback(
                async (sender, error) =>
                {
                    await CloseConnectionCheckerAsync();
                }
            );
        }

        private async Task CloseConnectionCheckerAsync()
        {
            Logger.Log("A conexão foi fechada", EventLogEntryType.Information);
            Cleanup();
            // Reconnecting re-reads the configuration; if it is now invalid, StartReceiverAsync
            // returns and no further reconnect happens.
            if (shuttingDown == false)
            {
                Logger.Log("Tentanto reconectar...", EventLogEntryType.Information);
                System.Threading.Thread.Sleep(1000);
                await StartReceiverAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Each close has its own empty catch so a null field (before the first attempt) or a
        /// failed close does not stop the remaining ones; the order is receiver, session, then
        /// connection.
        /// </summary>
        public void Cleanup()
        {
            try
            {
                _receiver.Close();
            }
            catch
            {
                ;
            }
            try
            {
                _session.Close();
            }
            catch
            {
                ;
            }
            try
            {
                _connection.Close();
            }
            catch
            {
                ;
            }
        }
        #endregion

        #region Message Handler
        void onMessage(IReceiverLink receiver, Message message)
        {
            // The message is accepted before processing, so an exception from ProcessMessage does
            // not undo its acceptance.
            receiver.Accept(message);
            msgProcessor.ProcessMessage("jms.queue.device." + brokerInfo.AMQPQueueName + "_REQUEST", message, address);
        }
        #endregion

        private bool ValidateAMQPConfig()
        {
            var opcoes = Opcoes.Instance;
            brokerInfo = new AMQPBrokerInfo();
            brokerInfo.AMQPScheme = opcoes.AMQPScheme;
            brokerInfo.AMQPQueueName = opcoes.AMQPQueueName;
            brokerInfo.AMQPHost = opcoes.AMQPHost;
            brokerInfo.AMQPPort = opcoes.AMQPPort;
            brokerInfo.AMQPUser = opcoes.AMQPUser;
            brokerInfo.AMQPPassword = opcoes.AMQPPassword;
            // Only queue name, host, user and password are checked; scheme and port are not.
            if (string.IsNullOrEmpty(brokerInfo.AMQPQueueName) ||
                string.IsNullOrEmpty(brokerInfo.AMQPHost) ||
                string.IsNullOrEmpty(brokerInfo.AMQPUser) ||
                string.IsNullOrEmpty(brokerInfo.AMQPPassword))
            {
                return false;
            }
            return true;
        }
    }
}
