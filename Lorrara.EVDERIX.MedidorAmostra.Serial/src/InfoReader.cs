using Lorrara.EVDERIX.MedidorAmostra.Lib;

namespace Lorrara.EVDERIX.MedidorAmostra.Serial {
    /// <summary>
    /// Holds the sample definitions used to extract values from each received buffer.
    /// </summary>
    public class InfoReader {

        /// <summary>
        /// Amostras que devem ser configuradas no dispositivo para registro
        /// </summary>
        public AmostraConfig[] Amostras { get; set; }
    }
}
