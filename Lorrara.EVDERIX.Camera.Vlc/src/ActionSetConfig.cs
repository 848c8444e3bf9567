/*
 * Handles SET_CONFIG. It gets the HttpWorker with true as the factory's third argument, unlike the
 * read-only actions, and applies the request to its in-memory Config. It then stores the same raw
 * request under the module id and device name and replies with status OK.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using System.Data.OleDb;

namespace Lorrara.EVDERIX.Camera.Vlc
{
    [EVDERIXAction(name="SET_CONFIG")]
    public class ActionSetConfig:IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();
            
            HttpWorker worker = factory.getDevice(instanceController, data, true);
            
            worker.setConfig(data);
            // Salva na Tabela.
            ConfigTools.SaveConfig(new ModuleID().getId(),worker.DeviceName, data);
            
            Dictionary<string, string> parmsAux= new Dictionary<string,string> ();
            parmsAux["status"] = "OK";
            return Lorrara.EVDERIX.Lib.XMLTools.createSuccessResponse(parmsAux,null);
        }
    }
}
