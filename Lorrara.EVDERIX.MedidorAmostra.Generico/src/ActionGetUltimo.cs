/*
 * Handles GET_ULTIMO by resolving the reader and returning its GetUltimoResultado reply, which
 * carries just the device_id.
 */
using Lorrara.EVDERIX.Lib;
using System.Xml.XPath;
using Wmhelp.XPath2;

namespace Lorrara.EVDERIX.MedidorAmostra.Generico
{
    [EVDERIXActionAttribute(name = "GET_ULTIMO")]
    public class ActionGetUltimo : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var reader = new EVDERIXDeviceFactory<GenericReader>().getDevice(instanceController, data);

            return reader.GetUltimoResultado();
        }
    }
}
