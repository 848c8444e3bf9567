namespace Lorrara.EVDERIX.Service.AMQP
{
    /// <summary>
    /// The broker settings AMQPConnection copies from the command line.
    /// </summary>
    class AMQPBrokerInfo
    {
        public string AMQPScheme;
        public string AMQPQueueName;
        public string AMQPHost;
        public int AMQPPort;
        public string AMQPUser;
        public string AMQPPassword;
    }
}
