using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Saturno
{
    /**
    * Código Inicialização da biblioteca
    **/
    public class StartupClient : IHRFStartup
    {
        public void init(IHRFDeviceController instanceController)
        {
            // The returned driver is discarded; the call only makes the factory create or fetch
            // the instance named by MODBUS_INSTANCE_NAME at startup.
            EVDERIXDeviceFactory<ModbusIPSaturno> factory = new EVDERIXDeviceFactory<ModbusIPSaturno>();
            //Pega a instancia para a conexao
            ModbusIPSaturno driver = factory.getDevice(instanceController, ModbusIPSaturno.MODBUS_INSTANCE_NAME, false);
        }
    }
}
