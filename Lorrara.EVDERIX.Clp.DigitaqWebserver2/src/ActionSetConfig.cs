using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2
{
    /***
     * EN{
     * This class handle the configuration of device.
     * }EN
     * 
     * PT{     
     * Esta classe lida com a configuração do dispositivo. 
     * }PT     
     ***/
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig:IHRFAction
    {
        /***
        * EN{        
        * This method is called when reader application( local or remote to Harmonny Reader Framework) request this action        
        * The parameters given in <c>data</c> are :        
        *  -config_id=> multidevice platform instance identifier        
        * The action must return necessarily the response with one string param status with value = OK.
        * }EN
        * 
        * PT{     Este método é chamado quando a aplicação ( local ou remota ao driver) solicita esta ação.        
        * Os parâmetros recebidos em <c>data</c> são :        
        * -config_id=> identificador da instancia na plataforma multidispositivo        
        * A ação precisa necessariamente retornar uma resposta com 1 parâmetros string com valor de retorno OK. }PT        
         ***/
        public  byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // A new factory is built per call; whether it shares device instances across calls
            // rests on the factory, not on this action.
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();
            var configId = data.extractStringParam("config_id");
            // The third argument is true here and false in the other actions, so the set path is
            // the only one that asks the factory with that flag on.
            var instance = factory.getDevice(instanceController, configId, true);
            // The config is applied in memory before it is saved, so a setConfig that throws
            // leaves nothing written to storage.
            instance.setConfig(data);
            // Storage is keyed by the fixed module id plus the device name, so changing either
            // orphans configs saved earlier.
            ConfigTools.SaveConfig(new ModuleID().getId(), instance.DeviceName, data);

            return Lib.XMLTools.createSuccessResponse(new Dictionary<String, String> { { "status", "OK" } });
        }
    }
}
