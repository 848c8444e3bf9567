using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2
{
    /***
     * EN{
     * This class handle information of library.
     * }EN
     * 
     * PT{     Esta classe lida com a informação da biblioteca. }PT
     ***/
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo :IHRFAction
    {
        /***
         * EN{
         * This method is called when reader application( local or remote to Harmonny Reader Framework) request this action         
         * 
         * The parameters given in <c>data</c> is not used.
         * 
         * The action must return is the response  :
         *  - id=> (String) lib/clp identifier
         *  - nome=> (String) library name  
         *  - deviceType => (String) device type( ex: CLP)
         * 
         * }EN
         * 
         * PT{ Este método é chamado quando a aplicação ( local ou remota ao driver) solicita esta ação.
         * 
         * Os parâmetros recebidos em <c>data</c> não são usados.
         * 
         *  A ação precisa retornar necessariamente as informações sobre a biblioteca no
         *  seguinte formato : 
         *  - id=> (String) id e dispositivo/CLP
         *  - name => (String) nome da biblioteca/dispositivo
         *  -deviceType => (String) tipo do equipamento( ex: CLP)
         * } PT
         ***/
        public  byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // The data payload is never read; the answer depends only on ModuleID, so it is the
            // same for every instance.
            var parmsres = new Dictionary<String, String>();
            ModuleID modId = new ModuleID();
           
            parmsres["id"] = modId.getId();
            // The key is "nome", not "name", and hosts read it under that exact spelling.
            parmsres["nome"] = modId.getNome();
            parmsres["deviceType"] = modId.getDeviceType();
            return Lib.XMLTools.createSuccessResponse(parmsres);
        }
    }
}
