using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    /// <summary>
    /// Classe para inicialização dos dispositivos.
    /// Ela será instanciada no momento da inicialização do módulo e o seu método init chamado após isto. 
    /// </summary>
    public class StartupClient : IHRFStartup
    {
        /// <summary>
        /// Método chamado na inicialização do módulo.
        /// Ativa o gateway do CLP, deixando assim os dispositivos disponíveis para utilização. 
        /// </summary>
        /// <param name="instanceController"></param>
        public void init(IHRFDeviceController instanceController)
        {
            // Gets the gateway under the fixed instance name at startup, so its init registers the
            // Cancela, Sensor and Reset devices before any action runs.
            new EVDERIXDeviceFactory<ModbusIPComm5>().getDevice(instanceController, ModbusIPComm5.ModbusInstanceName, false);
        }
    }
}
