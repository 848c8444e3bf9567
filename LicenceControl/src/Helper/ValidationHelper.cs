/*
 * Runs offline checks on a cached licence and returns the licence itself or a LicencaErro with
 * status ERROR. LoadLicenca calls it only when the licence was read from the local file.
 */
using LicenceControl.Tools;
using LicenceControl.Entity;
using System;

namespace LicenceControl.Helper
{
    public class ValidationHelper
    {
        /// <summary>
        /// Validação local (Verifica licença expirada e limite de usuários)
        /// </summary>
        /// <param name="licenca"></param>
        /// <returns></returns>
        public static object ValidateLocalLicence(Licenca licenca, int nrUsuarios, Util.TipoValidacaoUsuario tipoValidacaoUsuario)
        {
            // Convert.ToDateTime parses with the current culture and throws on unreadable text. A
            // licence is rejected from the exact expiry instant onward.
            if (Convert.ToDateTime(licenca.DataExpiracao) <= DateTime.Now)
                return new LicencaErro() { Mensagem = $"A licença ({licenca.KeyLicenca}) expirou em {licenca.DataExpiracao}", Status = "ERROR" };

            // "Ilimitado" maps to long.MaxValue. Other text goes through Convert.ToInt64, so a
            // null value reads as 0 and non-numeric text throws.
            long maximoUsuarios = licenca.MaximoUsuarios == "Ilimitado" ? long.MaxValue : Convert.ToInt64(licenca.MaximoUsuarios);
            // Example: a maximum of 10 with 11 users blocks only when TipoBloqueioUsuario names
            // the same validation type as the call, such as QUANTIA_LOGADO for both.
            if (nrUsuarios > maximoUsuarios && tipoValidacaoUsuario.ToString() == licenca.TipoBloqueioUsuario)
                return new LicencaErro() { Mensagem = $"O limite de usuários  {(tipoValidacaoUsuario == Util.TipoValidacaoUsuario.QUANTIA_LOGADO ? "logados" : "cadastrados") } foi atingido. (Máximo ({licenca.MaximoUsuarios})", Status = "ERROR" };
            return licenca;
        }
    }
}
