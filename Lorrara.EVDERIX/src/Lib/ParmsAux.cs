/*
 * Pairs a name with a value that createSuccessResponse inserts as raw XML markup.
 */
namespace Lorrara.EVDERIX.Lib
{
    public class ParmsAux
    {
        public string chave { get; set; }
        public string valor { get; set; }
    }
}
