/*
 * Gate and light states; callers receive the member name, not the number.
 */
namespace Lorrara.EVDERIX.Clp.Capital
{
    public enum StatusCancela
    {
        FECHADO = 0,
        ABERTO = 1
    }
}
