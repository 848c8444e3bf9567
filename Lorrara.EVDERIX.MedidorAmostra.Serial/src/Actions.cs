#region Using Directives
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX.MedidorAmostra.Lib;
#endregion

namespace Lorrara.EVDERIX.MedidorAmostra.Serial {
    /// <summary>
    /// Starts capture on the named device; an empty device_id is rejected before the factory is
    /// asked for a device.
    /// </summary>
    [EVDERIXAction(name = "INICIAR_CAPTURA")]
    public class ActionIniciarCaptura : IHRFAction {

        #region Interface

        /// <summary>
        /// Returns status OK once Start returns; Start throws instead of answering when the port
        /// cannot be opened.
        /// </summary>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data) {
            if (XMLTools.extractStringParam(data, "device_id") == string.Empty) {
                return XMLTools.createErrorResponse("Dispositivo não Informado");
            }

            //obtemos a instancia do dispositivo que iremos utilizar, se o dispositivo solicitado ainda nao fora criado entao ele sera criado na chamada
            //bastando informar o parametro device_id="" na string de parametros xml
            SerialReader dev = new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, false);

            // Start stops any idle-close thread and tries Open up to four times while the port is
            // still closed.
            dev.Start();

            var parms = new Dictionary<String, String>();
            parms["status"] = "OK";

            return XMLTools.createSuccessResponse(parms);
        }
        #endregion
    }

    /// <summary>
    /// Stops capture by closing and disposing the serial port; an empty device_id is rejected
    /// first.
    /// </summary>
    [EVDERIXAction(name = "PARAR_CAPTURA")]
    public class ActionPararCaptura : IHRFAction {

        #region Interface

        public byte[] execute(IHRFDeviceController instanceController, byte[] data) {
            if (XMLTools.extractStringParam(data, "device_id") == string.Empty) {
                return XMLTools.createErrorResponse("Dispositivo não Informado");
            }

            //obtemos a instancia do dispositivo que iremos utilizar, se o dispositivo solicitado ainda nao fora criado entao ele sera criado na chamada
            //bastando informar o parametro device_id="" na string de parametros xml
            SerialReader dev = new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, false);

            // Close is a no-op when the port was never opened, so stopping twice still answers OK.
            dev.Close();

            var parms = new Dictionary<String, String>();
            parms["status"] = "OK";

            return XMLTools.createSuccessResponse(parms);
        }
        #endregion
    }

    /// <summary>
    /// Reports status "1" only while the port object exists and is open, "0" otherwise; device_id
    /// is not checked here.
    /// </summary>
    [EVDERIXAction(name = "GET_STATUS")]
    public class ActionGetStatus : IHRFAction {

        #region Interface

        public byte[] execute(IHRFDeviceController instanceController, byte[] data) {

            var parms = new Dictionary<String, String>();
            SerialReader dev = new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, false);
            parms["device_id"] = dev.DeviceName;
            parms["status"] = dev.Status ? "1" : "0";
            return XMLTools.createSuccessResponse(parms);
        }
        #endregion
    }

    /// <summary>
    /// Returns the device's current serial settings and sample definitions as a success response.
    /// </summary>
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction {

        #region Interface

        public byte[] execute(IHRFDeviceController instanceController, byte[] data) {

            //obtemos a instancia do dispositivo que iremos utilizar, se o dispositivo solicitado ainda nao fora criado entao ele sera criado na chamada
            //bastando informar o parametro device_id="" na string de parametros xml
            SerialReader dev = new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, false);

            return dev.getConfig();
        }
        #endregion
    }

    /// <summary>
    /// Applies new settings to the device and then saves the same request data so they can be
    /// reloaded later.
    /// </summary>
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction {

        #region Interface

        public byte[] execute(IHRFDeviceController instanceController, byte[] data) {
            // Read here so the saved config is keyed by the device name from the request; it is
            // not checked for empty.
            string strDeviceName = XMLTools.extractStringParam(data, "device_id");
            //obtemos a instancia do dispositivo que iremos utilizar, se o dispositivo solicitado ainda nao fora criado entao ele sera criado na chamada
            //bastando informar o parametro device_id="" na string de parametros xml
            SerialReader dev = new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, true);

            // Applying first means an open port is closed and reopened with the new settings
            // before they are saved.
            dev.setConfig(data);
          
            ConfigTools.SaveConfig(new ModuleID().getId(), strDeviceName, data);

            var parms = new Dictionary<String, String>();
            parms["status"] = "OK";

            return XMLTools.createSuccessResponse(parms);
        }
        #endregion
    }

    /// <summary>
    /// Returns the module identity, name and device type; no device is looked up.
    /// </summary>
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction {

        #region Interface

        public byte[] execute(IHRFDeviceController instanceController, byte[] data) {

            var parms = new Dictionary<String, String>();

            ModuleID m = new ModuleID();
            parms["id"] = m.getId();
            parms["nome"] = m.getNome();
            parms["deviceType"] = m.getDeviceType();

            return XMLTools.createSuccessResponse(parms);
        }
        #endregion
    }

    /// <summary>
    /// Blocks until a new reading arrives or CaptureTime seconds pass, opening the port if needed.
    /// </summary>
    [EVDERIXAction(name = "GET_RESULTADO")]
    public class ActionGetResultado : IHRFAction {

        #region Interface
        public byte[] execute(IHRFDeviceController instanceController, byte[] data) {

            SerialReader dev = new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, false);

            return dev.GetResultado();
        }
        #endregion
    }
    /// <summary>
    /// Returns all readings stored in the daily file from "dias" days ago; 0 or absent means today.
    /// </summary>
    [EVDERIXAction(name = "GET_HISTORICO")]
    public class ActionGetHistorico : IHRFAction {

        #region Interface
        public byte[] execute(IHRFDeviceController instanceController, byte[] data) {

            SerialReader dev = new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, false);

            return dev.GetHistorico(data);
        }
        #endregion
    }

    /// <summary>
    /// Returns the newest reading of today's file within the last LastHistoryTime minutes, or an
    /// error if none.
    /// </summary>
    [EVDERIXAction(name = "GET_ULTIMO")]
    public class ActionGetUltimo : IHRFAction {

        #region Interface
        public byte[] execute(IHRFDeviceController instanceController, byte[] data) {

            SerialReader dev = new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, false);
            
            return dev.GetUltimoResultado();
        }
        #endregion
    }
}
