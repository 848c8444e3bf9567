/*
 * Handles GET_DEVICE_RESOURCES by fetching the IpReader for the request and returning its resource
 * list, built from the SaturnoResources catalogue, as an OK response.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.PainelSaturno
{
    [EVDERIXAction(name = "GET_DEVICE_RESOURCES")]
    public class ActionGetDeviceResources : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            //Faz o parse dos parâmetros 
            string device_id = XMLTools.extractStringParam(data, "device_id");

            List<ParmsAux> resources = new List<ParmsAux>();

            // Without a device_id no device is fetched, and the response carries an empty list
            // instead of an error.
            if (!string.IsNullOrEmpty(device_id))
            {
                EVDERIXDeviceFactory< IpReader >  factory = new EVDERIXDeviceFactory<IpReader>();
                IpReader device = factory.getDevice(instanceController, data, false);
                resources = device.GetDeviceResources();
            }

            return XMLTools.createOkResponse(resources);
        }
    }
}
