/*
 * Handles GET_RESULTADO. It reads the id_amostra parameter from the request and asks the resolved
 * reader to search its XML files for that sample. Search failures propagate as exceptions.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.MedidorAmostra.Generico
{
    /// <summary>
    /// Ação padrão que busca o resultado de uma amostra
    /// </summary>
    [EVDERIXActionAttribute(name = "GET_RESULTADO")]
    public class ActionGetResultado : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var idAmostra = XMLTools.extractStringParam(data, "id_amostra");
            var reader = new EVDERIXDeviceFactory<GenericReader>().getDevice(instanceController, data);

            return reader.GetResultado(idAmostra);
        }
    }
}
