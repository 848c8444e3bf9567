using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2
{
    /***
     * EN{
     * This class dispatch command for target device.
     * }EN
     * 
     * PT{     Esta classe despacha comandos para o dispositivo alvo. }PT
     ***/
    [EVDERIXActionAttribute(name = "EXECUTE")]
    public class ActionExecute :IHRFAction
    {
        /***
         * EN{
         * This method is called when reader application( local or remote to Harmonny Reader Framework) request this action   
         * 
         * the parameters given in <c>data</c> are :                
         *  config_id => multidevice platform instance identifier        
         *  device_id => device id given to execute target action        
         *  action => action to execute        
         *  
         * the action must return the parameters responses.
         * }EN
         * 
         * PT{     Este método é chamado quando a aplicação ( local ou remota ao driver) solicita esta ação. Os parâmetros recebidos em <c>data</c> são : config_id => identificador da instancia na plataforma multidispositivo device_id => id to device that must run action action => ação a ser executada Com ele, é possível dispachar a ação para o ID do dispositivo desejado. }PT
         ***/
        public  byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // The instance is looked up with the flag off, as in GET_CONFIG and at startup.
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();
            var configId = data.extractStringParam("config_id");
            var instance = factory.getDevice(instanceController, configId, false);

            var deviceId = data.extractStringParam("device_id");
            var action = data.extractStringParam("action");
            // An empty dictionary is passed, so the worker invokes the command with no arguments;
            // only parameterless commands can be reached through this action.
            var prms = instance.execute(deviceId, action, new Dictionary<string, string>());
            // The worker's result dictionary, such as {"result":"OK"}, becomes the response
            // parameters unchanged.
            return Lib.XMLTools.createSuccessResponse(prms);
        }
    }
}
