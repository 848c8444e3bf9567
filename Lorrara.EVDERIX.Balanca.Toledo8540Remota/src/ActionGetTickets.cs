/*
 * Handles the GET_TICKETS action by obtaining the IpReader device for the request and returning
 * every stored ticket, reconnecting first if capture is not running.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca.Toledo8540Remota
{
    [EVDERIXAction(name = "GET_TICKETS")]
    public class ActionGetTickets : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, false);

            return device.GetTickets(data);            
        }
    }
}
