/*
 * Reads product data from a local cache file kept per MUC and decodes product icons. SaveCache
 * serializes a product array into the file named by UtilMkr.GetFileNameCacheProduct. OpenCash
 * deserializes that file. GetAmbiente searches the cached data for the environment that matches a
 * process configuration, so it finds something only after SaveCache has written a non-null array
 * for the same MUC.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Timers;
using CommonsUpdate.WSMucService;
using Lorrara.MKR.Kernel.Model;
using Lorrara.MKR.Kernel.Utils;
using System.Threading;

namespace Lorrara.MKR.Kernel
{
    public class ProdutoHelper
    {
        /// <summary>
        /// Any failure while decoding the icon bytes, including a null or invalid array, returns
        /// null instead of throwing.
        /// </summary>
        public static Image GetImage(ambienteProdutoFacade a) {
            try {
                return Image.FromStream(new MemoryStream(a.icon));
            } catch {
                return null;
            }
        }

        public static Image GetImage(produtoFacede a) {
            try {
                return Image.FromStream(new MemoryStream(a.icon));
            } catch {
                return null;
            }
        }

        public static void SaveCache (produtoFacede[] products, string muc) {
            if (UtilMkr.IsFirstExecutionGetProdutos)
                Console.WriteLine("salvando produtos em cache");
            string fname = UtilMkr.GetFileNameCacheProduct(muc);
            
            // The old file is deleted first, with up to three attempts 3.5 s apart; after the
            // third failure the loop ends and the write below is still attempted.
            if (File.Exists(fname)) {
                int i = 0;
                while (i < 3)
                    try {
                        File.Delete(fname);
                        i = 3;
                    } catch (Exception) {
                        Thread.Sleep(3500);
                        i++;
                    }
            }
            // A null array therefore just clears the cache, and OpenCash will then return null.
            if (products == null)
                return;
            byte[] array = CommonsUpdate.Util.ObjectToByteArray(products);
            File.WriteAllBytes(fname, array);
            if (UtilMkr.IsFirstExecutionGetProdutos)
                Console.WriteLine("salvo produtos em cache: " + fname);
        }

        public static produtoFacede[] OpenCash (string muc) {
            string fname = UtilMkr.GetFileNameCacheProduct(muc);
            if (File.Exists(fname) == false)
                return null;
            // Content that does not deserialize to a produtoFacede array comes back as null
            // through the as cast.
            return CommonsUpdate.Util.ByteArrayToObject(File.ReadAllBytes(fname)) as produtoFacede[];
        }

        public static ambienteProdutoFacade GetAmbiente (Model.Ambiente configProcess, out produtoFacede produto) {
            //da cash seleciona ambiente compativel
            var arr = OpenCash (configProcess.Muc);
            produto = null;

            if (arr != null) {
                foreach (var p in arr.Where (x => x.programType == programType.ONLINE)) {
                    if (p.ambientes != null) {
                        produto = p;
                        // Names are matched as nmAmbiente, an underscore, then the MUC:
                        // environment "prod" under MUC "42" matches process name "prod_42".
                        // produto keeps the last ONLINE product with a non-null list, even when
                        // nothing in it matched.
                        ambienteProdutoFacade ambienteFinded = p.ambientes.Where (x => configProcess.NmProcess == x.nmAmbiente + "_" + configProcess.Muc).FirstOrDefault ();
                        if (ambienteFinded != null)
                            return ambienteFinded;
                    }
                }
            }
            return null;
        }
    }
}
