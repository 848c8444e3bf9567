/*
 * Wraps four functions of the native Prc1070_Dll.dll through P/Invoke as public static methods.
 * Arguments go to the native code as given, and the native results are returned unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace Lorrara.EVDERIX.Dortelio.CLP.Etech
{
    public class EtechUtil
    {

        [DllImport("Prc1070_Dll.dll", EntryPoint = "fGravarTag")]
        private static extern bool fGravarTag(int iCodigoProcesso, string sPlaca);

        /// <summary>
        /// The plate is copied as ANSI text from the library's own buffer, which is left to the
        /// library.
        /// </summary>
        [DllImport("Prc1070_Dll.dll", EntryPoint = "fLerTag")]
        private static extern IntPtr fLerTag();

        [DllImport("Prc1070_Dll.dll", EntryPoint = "fFinalizaProcesso")]
        private static extern bool fFinalizaProcesso(int iCodigoProcesso);

        [DllImport("Prc1070_Dll.dll", EntryPoint = "fVerificaStatusServidor")]
        private static extern bool fVerificaStatusServidor();

        /// <summary>
        /// Returns the native success flag, and HttpWorker.SetTag throws when that flag is false.
        /// </summary>
        public static bool GravarTag(int id, string placa)
        {
            return EtechUtil.fGravarTag(id, placa);
        }

        /// <summary>
        /// PtrToStringAnsi returns null when the native pointer is zero.
        /// </summary>
        public static string LerTag()
        {
            return Marshal.PtrToStringAnsi(EtechUtil.fLerTag());
        }

        /// <summary>
        /// HttpWorker.FinalizaProcesso discards the returned flag.
        /// </summary>
        public static bool FinalizarProcesso(int id)
        {
            return EtechUtil.fFinalizaProcesso(id);
        }

        /// <summary>
        /// Both tag actions call this before any read or write and return an error reply when it is
        /// false.
        /// </summary>
        public static bool VerificaStatusServidor()
        {
            return EtechUtil.fVerificaStatusServidor();
        }
    }
}
