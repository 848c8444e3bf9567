/*
 * Holds the parsed reply to the event-enable request: an error digit plus whether user, device and
 * mip events came back active.
 */
namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public class HabilitaEventosProtScaCommand
    {
        public int Erro { get; set; }
        public EventoAtivo Usuario { get; set; }
        public EventoAtivo Dispositivo { get; set; }
        public EventoAtivo Mip { get; set; }

        public enum EventoAtivo
        {
            NAO_ATIVO = 0,
            ATIVO = 1
        }
    }
}
