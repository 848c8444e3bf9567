/*
 * Holds one SQLite connection shared by the kernel, opened on first use and again whenever
 * DataBase changes, with every model table created each time it opens. Builds an environment
 * program's arguments and environment variables from its Parametro rows, excluding
 * Environment-type rows from the arguments and using only those for the variables. Log writes to
 * the console and to log4net.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using CommonsUpdate;
using Lorrara.MKR.Kernel.Model;
using SQLite;

namespace Lorrara.MKR.Kernel.Utils
{
    /// <summary>
    /// The kernel's database (setting "DataBase", by default mkr.db beside the program), the command line of an
    /// environment's program, and the log.
    /// </summary>
    public class Tools
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Tools));

        /// <summary>
        /// A new path assigned here takes effect at the next GetConnection, which compares it with
        /// the path of the open connection.
        /// </summary>
        public static string DataBase = ConfigurationManager.AppSettings["DataBase"] ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mkr.db");

        private static readonly object sync = new object();
        private static SQLiteConnection connection;

        /// <summary>The shared connection to DataBase, with every table created.</summary>
        public static SQLiteConnection GetConnection()
        {
            // The lock lets concurrent jobs share one connection instead of each opening its own.
            lock (sync)
            {
                // The connection is opened again when DataBase no longer matches the path of the
                // one already open.
                if (connection == null || connection.DatabasePath != DataBase)
                {
                    var c = new SQLiteConnection(DataBase);
                    // These calls run on every open so that a new or older database file gets all
                    // the tables the model needs.
                    c.CreateTable<Ambiente>();
                    c.CreateTable<Conexao>();
                    c.CreateTable<Configuracao>();
                    c.CreateTable<Execucao>();
                    c.CreateTable<Imagem>();
                    c.CreateTable<Parametro>();
                    c.CreateTable<Tarefa>();
                    connection = c;
                }
                return connection;
            }
        }

        public static Configuracao GetConfig()
        {
            // With no row stored, a new Configuracao with ID 0 is returned, and SetConfig will
            // insert it.
            return GetConnection().Table<Configuracao>().FirstOrDefault() ?? new Configuracao();
        }

        public static void SetConfig(Configuracao config)
        {
            // ID 0 marks a configuration that was never stored.
            if (config.ID == 0)
                GetConnection().Insert(config);
            else
                GetConnection().Update(config);
        }

        private static List<Parametro> Parametros(Ambiente ambiente)
        {
            return GetConnection().Table<Parametro>().Where(p => p.AmbienteId == ambiente.Id).ToList();
        }

        public static string GetArguments(Ambiente ambiente)
        {
            return GetArguments(Parametros(ambiente));
        }

        public static Dictionary<string, string> GetEnvironments(Ambiente ambiente)
        {
            return Environments(Parametros(ambiente));
        }

        /// <summary>The arguments in Indice order: "Chave Valor", or the value alone when there is no key.</summary>
        public static string GetArguments(List<Parametro> parameters)
        {
            // Rows are sorted by Indice and joined with spaces; Trim drops the space left by a
            // missing key. Key "-p" with value "a b" gives -p "a b"; no key with value "x" gives
            // x; key "-v" with a null value gives -v.
            return string.Join(" ", parameters.Where(p => p.Tipo != Parametro.EnumTipoArgumento.Environment).OrderBy(p => p.Indice)
                .Select(p => ((p.Chave ?? "") + " " + Quote(p.Valor)).Trim()));
        }

        /// <summary>The environment settings as "NAME=value ...".</summary>
        public static string GetEnvironments(List<Parametro> parameters)
        {
            return string.Join(" ", Environments(parameters).Select(e => e.Key + "=" + Quote(e.Value)));
        }

        private static Dictionary<string, string> Environments(List<Parametro> parameters)
        {
            var env = new Dictionary<string, string>();
            // Rows are taken in Indice order, so a later row with the same key overwrites an
            // earlier one; a null value becomes an empty string.
            foreach (var p in parameters.Where(p => p.Tipo == Parametro.EnumTipoArgumento.Environment).OrderBy(p => p.Indice))
                env[p.Chave] = p.Valor ?? "";
            return env;
        }

        private static string Quote(string value)
        {
            // Only values containing a space are quoted; null gives an empty string.
            return value != null && value.Contains(" ") ? "\"" + value + "\"" : value ?? "";
        }

        public static void Log(string texto, Exception ex = null)
        {
            // Every message goes to the console; log4net records it as Error when an exception is
            // given and as Info otherwise.
            Util.LogConsole(texto, ex);
            if (ex != null)
                log.Error(texto, ex);
            else
                log.Info(texto);
        }
    }
}
