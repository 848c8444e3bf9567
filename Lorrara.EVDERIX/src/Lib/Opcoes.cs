/*
 * Command-line options for the program, bound to properties by the CommandLine library. They are
 * exposed through a process-wide Instance that is created empty on first read and can be replaced
 * by assigning the parsed object.
 */
namespace Lorrara.EVDERIX.Lib
{
    using CommandLine;

    public class Opcoes
    {
        private static Opcoes instance = null;

        public static Opcoes Instance
        {
            get
            {
                // Until something assigns Instance, reads return defaults: false, null and 0.
                // AMQPScheme is also null, because Default applies only during parsing.
                if (instance == null)
                {
                    instance = new Opcoes();
                }

                return instance;
            }
            set
            {
                instance = value;
            }
        }

        #region Variáveis de Inicialização do Programa

        /// <summary>
        /// Bool options are switches, true when present on the command line.
        /// </summary>
        [Option("asProgram", Required = false)]
        public bool ExecutarComoPrograma { get; set; }

        [Option("connectToAMQP", Required = false)]
        public bool ConnectToAMQP { get; set; }

        [Option("AMQPHost", Required = false)]
        public string AMQPHost { get; set; }

        [Option("AMQPScheme", Required = false, Default = "amqp")]
        public string AMQPScheme { get; set; }

        [Option("AMQPQueueName", Required = false)]
        public string AMQPQueueName { get; set; }

        /// <summary>
        /// Stays 0 when not given.
        /// </summary>
        [Option("AMQPPort", Required = false)]
        public int AMQPPort { get; set; }

        [Option("TraceAMQPEvents", Required = false)]
        public bool TraceAMQPEvents { get; set; }

        [Option("AMQPUser", Required = false)]
        public string AMQPUser { get; set; }

        [Option("AMQPPassword", Required = false)]
        public string AMQPPassword { get; set; }

        #endregion
        #region Variáveis do Programa

        [Option("caminho.leitordigital", Required = false)]
        public string CaminhoLeitorDigital { get; set; }

        [Option("caminho.maximage", Required = false)]
        public string CaminhoMaxImage { get; set; }

        #endregion
    }


}
