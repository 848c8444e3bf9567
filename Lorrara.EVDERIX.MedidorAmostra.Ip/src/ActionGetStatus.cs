/*
 * Request handlers for a TCP sample meter. Each class is tagged with an action name and answers
 * with a byte array built by XMLTools. Most of them resolve an IpReader through
 * EVDERIXDeviceFactory, using the controller and the request data, and then delegate to one method
 * on it. GET_INFO is the exception: it answers only from the constants in ModuleId.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.MedidorAmostra.Ip
{
    [EVDERIXActionAttribute(name = "GET_STATUS")]
    public class ActionGetStatus : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var response = new System.Collections.Generic.Dictionary<string, string>();
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            // The factory picks the IpReader instance from the controller and the request bytes;
            // the handler does no device lookup of its own.
            IpReader device = factory.getDevice(instanceController, data);            
            response.Add("device_id", device.DeviceName);
            // Status is true only while a TcpClient exists and reports Connected, so "0" also
            // covers a device that was never configured.
            response.Add("status", device.Status?"1":"0");
            return XMLTools.createSuccessResponse(response);
        }
    }

    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            IpReader device = factory.getDevice(instanceController, data);            
            // Returns the configuration as XML, in the same parameter layout that SET_CONFIG
            // accepts.
            return device.getConfig();
        }
    }

    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            // device_id is read before the device is resolved because it is needed as the storage
            // key for the raw request.
            var deviceId = XMLTools.extractStringParam(data, "device_id");
            IpReader device = factory.getDevice(instanceController, data, true);            
            // setConfig closes and reopens the TCP connection. If that throws, SaveConfig on the
            // next line never runs and nothing is stored.
            device.setConfig(data);
            // The raw request bytes are stored under the module id and the device id.
            ConfigTools.SaveConfig(new ModuleId().getId(), deviceId, data);
            return XMLTools.createSuccessResponse(new System.Collections.Generic.Dictionary<string, string>() { { "status", "OK" } });
        }
    }
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            ModuleId moduleID = new ModuleId();

            var response = new System.Collections.Generic.Dictionary<string, string>();
            response.Add("id", moduleID.getId());
            response.Add("nome", moduleID.getNome());
            response.Add("deviceType", moduleID.getDeviceType());
            return XMLTools.createSuccessResponse(response);
        }
    }

    [EVDERIXActionAttribute(name = "GET_RESULTADO")]
    public class ActionGetResultado : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            IpReader device = factory.getDevice(instanceController, data);
            // Blocks the request for up to CaptureTime seconds while it waits for a reading newer
            // than the moment of the call.
            return device.GetResultado();            
        }        
    }

    [EVDERIXActionAttribute(name = "GET_HISTORICO")]
    public class ActionGetHistorico : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            IpReader device = factory.getDevice(instanceController, data);
            // The optional "dias" parameter picks an earlier daily file; 0 means today.
            return device.GetHistorico(data);
        }
    }


    [EVDERIXActionAttribute(name = "GET_ULTIMO")]
    public class ActionGetUltimo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            IpReader device = factory.getDevice(instanceController, data);
            // Answers from today's file, not from the live connection, and throws when no sample
            // falls inside the LastHistoryTime window.
            return device.GetUltimoResultado();
        }
    }

}
