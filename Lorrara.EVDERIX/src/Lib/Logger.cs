/*
 * A static wrapper over one log4net logger for the whole program. Start loads the log4net
 * settings. The plain message overload picks Warn, Error or Info from the event type, and the
 * exception and dictionary overloads build a text message and hand it to that overload. Usuario is
 * shared static state that the exception overload prints with each error, so whoever sets it
 * affects every later entry.
 */
namespace Lorrara.EVDERIX.Lib
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using log4net;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public static class Logger
    {

        /// <summary>
        /// In a static initializer the current method belongs to Logger, so all entries share the
        /// logger name of this class.
        /// </summary>
        public static readonly ILog Log4net = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static string Usuario = string.Empty;

        public static void Start()
        {
            // Configure() with no arguments reads the log4net section of the application's
            // configuration file.
            log4net.Config.XmlConfigurator.Configure();
        }

        /// <summary>
        /// Grava informações no arquivo de log
        /// </summary>
        /// <param name="mensagem">Mensagem a ser gravada no arquivo de log</param>
        /// <param name="eventType">Descrição do tipo do evento</param>
        public static void Log(string mensagem, EventLogEntryType eventType = EventLogEntryType.Information)
        {
            // Any type other than Warning and Error, such as SuccessAudit, is logged as Info.
            mensagem += Environment.NewLine;
            if (eventType == EventLogEntryType.Warning)
            {
                Log4net.Warn(mensagem);
            }
            else if (eventType == EventLogEntryType.Error)
            {
                Log4net.Error(mensagem);
            }
            else
            {
                Log4net.Info(mensagem);
            }
        }

        /// <summary>
        /// Grava o erro no dono arquivo de log
        /// </summary>
        /// <param name="classe"></param>
        /// <param name="metodo"></param>
        /// <param name="ex"></param>
        /// <param name="eventType">Descrição do tipo do evento</param>
        public static void Log(string classe, string metodo, Exception ex, EventLogEntryType eventType = EventLogEntryType.Error)
        {
            string mensagem = "Classe: " + classe + Environment.NewLine
                                + "Método: " + metodo + Environment.NewLine
                                + "Usuário: " + Usuario + Environment.NewLine
                                + "Mensagem Erro: " + ex.Message + Environment.NewLine
                                + Environment.NewLine + "StackTrace: " + ex.StackTrace + GetStringInnerException(ex);
            // The message always goes to the console but reaches log4net only for Error, so a
            // Warning passed here is printed and not logged.
            System.Console.WriteLine(mensagem);
            if (eventType == EventLogEntryType.Error)
            {
                Log(mensagem, eventType);
            }
        }

        /// <summary>
        /// Grava o dicionario no arquivo de log
        /// </summary>
        /// <param name="classe"></param>
        /// <param name="dic"></param>
        /// <param name="eventType"></param>
        public static void Log(string classe, Dictionary<string, string> dic, EventLogEntryType eventType = EventLogEntryType.Information)
        {
            if (dic != null && dic.Any())
            {
                // A blank class name is replaced by the event type's name, for example
                // "Information".
                classe = string.IsNullOrWhiteSpace(classe) ? eventType.ToString() : classe;
                string mensagem = string.Format("{0}: {1}{2}", classe, Environment.NewLine, Environment.NewLine);
                foreach (var item in dic)
                {
                    mensagem += string.Format("Chave: {0} | Valor: {1}{2}", item.Key, item.Value, Environment.NewLine);
                }
                // Cuts from the last newline to the end, dropping the trailing newline, so the
                // message ends at the last "Valor:" entry. A null or empty dictionary logs
                // nothing.
                mensagem = mensagem.Remove(mensagem.LastIndexOf(Environment.NewLine));
                Log(mensagem, eventType);
            }
        }

        public static string GetStringInnerException(Exception exp)
        {
            StringBuilder sb = new StringBuilder();

            if (exp.InnerException != null)
            {
                // Walks the whole InnerException chain, one framed block per level; with no inner
                // exception the result is an empty string.
                for (Exception inExcp = exp.InnerException; inExcp != null; inExcp = inExcp.InnerException)
                {
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.AppendLine("========================================================");
                    sb.AppendLine("Mensagem: " + inExcp.Message);
                    sb.AppendLine();
                    sb.AppendLine("StackTrace: " + inExcp.StackTrace);
                    sb.AppendLine("========================================================");
                }
            }

            return sb.ToString();
        }
    }
}
