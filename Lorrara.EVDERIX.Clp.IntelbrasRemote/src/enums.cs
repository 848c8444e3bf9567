/*
 * Enumerations for gate status, sensor presence, relay error codes and position types.
 */
namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    /// <summary>
    /// status da cancela
    /// </summary>
    public enum StatusCancela
    {
        FECHADO,
        ABERTO,
        INDEFINIDO
    }

    public enum StatusSensor
    {
        AUSENTE = 0,
        PRESENTE = 1
    }

    public enum ErroRele
    {
        OK = 0,
        NOTOK = 1,
        TAM_INVALIDO = 2,
        RELE_INVALIDO = 3,
        ERRO_ACIONAMENTO = 4,
    }

    public enum TipoPosicao
    {
        CANCELA_SAIDA = 0,
        /// <summary>
        /// Implicit values continue counting from CANCELA_SAIDA, so CANCELA_ABERTA is 1 and
        /// DISPOSITIVO_MIP is 4.
        /// </summary>
        CANCELA_ABERTA,
        CANCELA_FECHADA,
        SENSOR,
        DISPOSITIVO_MIP
    }
}
