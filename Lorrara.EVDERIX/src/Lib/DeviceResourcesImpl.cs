/*
 * Base for a device's resource list. Subclasses supply GetResources and the three values, and
 * GetXMLResources turns the list into one XML fragment wrapped in a single ParmsAux under the key
 * "resources".
 */
using System.Collections.Generic;
using System.Text;

namespace Lorrara.EVDERIX.Lib
{
    public abstract class DeviceResourcesImpl<T> : IDeviceResources<T> where T : IDeviceResources<T>
    {
        public abstract System.Collections.Generic.List<T> GetResources();

        public abstract string Tipo { get; set; }
        public abstract string Valor { get; set; }
        public abstract string ValorExib { get; set; }

        public virtual System.Collections.Generic.List<ParmsAux> GetXMLResources()
        {
            List<T> resources = GetResources();

            StringBuilder sb = new StringBuilder();

            foreach (T resource in resources)
            {
                // Each resource adds one block with its Tipo and display value inserted as given;
                // Valor itself is not written. An empty list gives an empty string.
                sb.AppendLine("<resource><params>");
                sb.AppendLine("<param name=\"type\">" + resource.Tipo + "</param>");
                sb.AppendLine("<param name=\"value\">" + resource.ValorExib + "</param>");
                sb.AppendLine("</params></resource>");
            }

            return
                new List<ParmsAux> 
                { 
                    new ParmsAux() 
                    { 
                        chave = "resources", 
                        valor = sb.ToString() 
                    } 
                };
        }

        /// <summary>
        /// Used for logging or debugging; it shows all three values, including Valor, which the XML
        /// omits.
        /// </summary>
        public override string ToString()
        {
            return "Tipo: " + Tipo + "; Valor: " + Valor + "; Exib: " + ValorExib;
        }
    }
}
