/*
 * Declares a typed resource with string properties Tipo, Valor and ValorExib, plus GetResources,
 * which returns a list of T.
 */
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Lib
{
    public interface IDeviceResources<T>
    {
        string Tipo { get; set; }
        string Valor { get; set; }
        string ValorExib { get; set; }

        List<T> GetResources();
    }
}
