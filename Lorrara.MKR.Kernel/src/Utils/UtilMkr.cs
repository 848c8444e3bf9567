using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using CommonsUpdate;
using CommonsUpdate.WSMucService;
using Lorrara.MKR.Kernel.Model;

namespace Lorrara.MKR.Kernel.Utils
{
    /// <summary>
    /// MUC helpers: the product cache file, the status report, and this program's product name (setting "Produto").
    /// </summary>
    public class UtilMkr
    {
        /// <summary>True until the product list has been fetched once.</summary>
        public static bool IsFirstExecutionGetProdutos = true;

        public static string Produto = ConfigurationManager.AppSettings["Produto"] ?? "MKR";

        public static string GetProduct()
        {
            return Produto;
        }

        /// <summary>The product list cache of a MUC connection, beside the database.</summary>
        public static string GetFileNameCacheProduct(string muc)
        {
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Tools.DataBase)), "produtos_" + muc + ".cache");
        }

        public static void SetStatusAmbiente(Conexao conexao, ambienteProdutoFacade ambiente, produtoFacede produto, statusAplicacao status, StringBuilder log)
        {
            ServiceHelper.Call(conexao.Url, c =>
            {
                c.setStatusAmbiente(ServiceHelper.GetUserName(), conexao.Grupo, produto.nome, ambiente.nmAmbiente, ambiente.versaoRepositorio, status, log.ToString());
                return true;
            });
        }

        public static bool ExistsOnPath(string fileName)
        {
            return (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator)
                .Any(dir => dir.Length > 0 && File.Exists(Path.Combine(dir, fileName)));
        }
    }
}
