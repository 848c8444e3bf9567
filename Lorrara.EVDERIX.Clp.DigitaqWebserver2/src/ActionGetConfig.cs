using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2
{
    /***
     * EN{
     * This class handle configuration of the device.
     * }EN
     * 
     * PT{     Esta classe lida com a configuração do dispositivo. }PT
     ***/
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig :IHRFAction
    {
        /***
         * EN{
         * This method is called when reader application( local or remote to Harmonny Reader Framework) request this action
         *          
         * The parameters given in <c>data</c> are :
         * config_id => multidevice platform instance identifier
         * 
         *  The action must return necessarily the response with the device configuration.
         * }EN
         * 
         * PT{     Este método é chamado quando a aplicação ( local ou remota ao driver) solicita esta ação.        
         * Os parâmetros recebidos em <c>data</c> são :        
         * -config_id=> identificador da instancia na plataforma multidispositivo        
         * A ação precisa necessariamente retornar uma resposta com a configuração do dispositivo. }PT          
         ***/
        public  byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // The factory is asked with false, as in EXECUTE and at startup, so reading does not
            // take the set path.
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();
            var configId = data.extractStringParam("config_id");
            var instance = factory.getDevice(instanceController, configId, false);
            // The payload is already a full success response built by the worker, so it is
            // returned as is without wrapping again.
            return instance.getConfig();            
        }
    }
}
