/*
 * Holds the parsed login reply: an error code taken from one digit and the controller's version
 * text.
 */
namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public class LoginCommand
    {
        public ErroLogin erro { get; set; }
        public string versao { get; set; }

        public enum ErroLogin
        {
            OK = 0,
            NOTOK = 1,
            TAMANHO_INVALIDO = 2,
            USUARIO_INVALIDO = 3,
            SENHA_INVALIDO = 4
        }
    }
}
