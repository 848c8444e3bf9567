using Lorrara.EVDERIX.Lib;
using Newtonsoft.Json;

namespace Lorrara.EVDERIX.QRCode.IntelbrasSS3540
{
    public class StartupClient :IHRFStartup
    {
        /// <summary>
        /// Se ha alguma configuração necessária este é o momento de iniciar.
        /// </summary>
        /// <param name="instanceController"></param>
        public void init(IHRFDeviceController instanceController)
        {
            // Runs once when the module starts, to set up the devices before any action uses them.
            new EVDERIXDeviceFactory<HttpWorker>().initDevices(instanceController);
        }
    }
	
	/// <summary>
	/// Default settings for a device: its address, port, and login. The port has no default and
	/// stays 0 unless it is set.
	/// </summary>
	public class Config
    {
        public string Ip { get; set; } = "127.0.0.1";

        public int Porta { get; set; }

        public string Usuario { get; set; } = "admin";

        public string Senha { get; set; } = "acesso1234";
    }
}
