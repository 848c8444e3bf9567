/*
 * Defines the serializable user record with its MD5 helper, and a WCF user-name validator that
 * delegates to UsuarioController.Check. The validator records the accepted name in Logger.Usuario,
 * and it logs and then rethrows any rejection.
 */
using System.ServiceModel;
using System.Text;
using System.Security.Cryptography;
using System;
using System.IdentityModel.Selectors;

namespace Lorrara.EVDERIX.Lib
{
    [Serializable]
    public class UsuarioWebService
    {
        public string Codigo { get; set; }
        public string Senha { get; set; }
        public string SenhaCripto { get; set; }
        public bool Inativo { get; set; }

        /// <summary>
        /// Hashes the ISO-8859-1 bytes of input and writes each of the 16 hash bytes as two
        /// uppercase hex digits, so 0x0A gives 0A. Stored SenhaCripto values must use the same
        /// case, because Check compares them with Equals.
        /// </summary>
        public static string CalculateMD5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }

    public class CustomUserNameValidator : UserNamePasswordValidator
    {
        public override void Validate(string userName, string password)
        {
            try
            {
                if (UsuarioController.Check(userName, password))
                {
                    Logger.Usuario = userName;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(string.Format("Erro de login, usuário \"{0}\": {1}", userName, ex.Message), System.Diagnostics.EventLogEntryType.Information);
                // throw; rethrows the original FaultException with its stack, so WCF still refuses
                // the login.
                throw;
            }
        }
    }
}
