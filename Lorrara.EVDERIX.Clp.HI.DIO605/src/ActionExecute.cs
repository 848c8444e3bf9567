/*
 * Four request handlers, each registered by its EVDERIXAction name, read their inputs from the XML
 * payload with XMLTools. EXECUTE, GET_CONFIG and SET_CONFIG look up a ModbusIp through
 * EVDERIXDeviceFactory by config_id. Only SET_CONFIG passes true to getDevice; the other two pass
 * false. SET_CONFIG applies the payload to the device and then stores it. GET_INFO uses only the
 * fixed ModuleID strings.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.HI.DIO605
{
    [EVDERIXAction(name = "EXECUTE")]
    public class ActionExecute : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            //Pega a configuração do contexto do programa - OBS: se o dispositivo não tiver nenhuma configuração, setar a config CLP primeiro, para criar o device

            ModbusIp m = new EVDERIXDeviceFactory<ModbusIp>().getDevice(instanceController, XMLTools.extractStringParam(data, "config_id"), false);

            string deviceId = XMLTools.extractStringParam(data, "device_id");
            string action = XMLTools.extractStringParam(data, "action");

            // The empty dictionary makes ModbusIp.execute invoke the command with no arguments, so
            // only parameterless commands can be reached here.
            return XMLTools.createSuccessResponse(m.execute(deviceId, action, new Dictionary<string, string>()));
        }
    }
	[EVDERIXAction(name = "GET_CONFIG")]
	public class ActionGetConfig : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			// getConfig already builds the response bytes, so no extra wrapping is added.
			return new EVDERIXDeviceFactory<ModbusIp>().getDevice(instanceController, XMLTools.extractStringParam(data, "config_id"), false)
				.getConfig();
		}
	}
	[EVDERIXAction(name = "SET_CONFIG")]
	public class ActionSetConfig : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			string configId = XMLTools.extractStringParam(data, "config_id");
			ModbusIp m = new EVDERIXDeviceFactory<ModbusIp>().getDevice(instanceController, configId, true);
			m.setConfig(data);
			// setConfig runs first, so a payload that makes it throw is never saved. The raw
			// payload is stored under the module id and the device name, not a re-serialized
			// Config.
			ConfigTools.SaveConfig(new ModuleID().getId(), m.DeviceName, data);
			return XMLTools.createSuccessResponse(new Dictionary<string, string> { { "status", "OK" } });
		}
	}
	[EVDERIXAction(name = "GET_INFO")]
	public class ActionGetInfo : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			Dictionary<string, string> retorno = new Dictionary<string, string>();
			ModuleID getInfo = new ModuleID();
			retorno["id"] = getInfo.getId();
			retorno["nome"] = getInfo.getNome();
			retorno["deviceType"] = getInfo.getDeviceType();
			return XMLTools.createSuccessResponse(retorno);
		}
	}
}
