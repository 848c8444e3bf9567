using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO
{
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {

        /// <summary>
        /// Applies settings before saving them, so an invalid inverter flag throws and nothing is
        /// persisted.
        /// </summary>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // Obtem o controlador do dispositivo CLP conectado
            EVDERIXDeviceFactory<ModbusSaturnoGPIO> clpConnected = new EVDERIXDeviceFactory<ModbusSaturnoGPIO>();

            // Identifica a instancia do dispositivo CLP
            string config_id = XMLTools.extractStringParam(data, "config_id");

            // Obtem o dispositivo CLP
            ModbusSaturnoGPIO clp = clpConnected.getDevice(instanceController, config_id, true);

            // Carrega os parametros na classe ModbusSaturnoGPIO
            clp.setConfig(data);

            //Salva as configurações do dispositivo
            ConfigTools.SaveConfig(new ModuleId().getId(), clp.DeviceName, data);

            // Monta a mensagem de retorno
            Dictionary<string, string> prms = new Dictionary<string, string>();
            // Reaching this line means setConfig did not throw and the save call returned.
            prms["status"] = "OK";

            return XMLTools.createSuccessResponse(prms);
        }
    }
}
