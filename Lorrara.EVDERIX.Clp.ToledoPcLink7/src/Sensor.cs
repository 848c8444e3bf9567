/*
 * Reports whether a presence sensor on a PCLink7 MCA input is covered. The statusSensor command in
 * SensorImpl connects through the shared ModbusPcLink7 and turns the subclass's EstadoSensorMCA
 * into PRESENTE or AUSENTE. Sensor0 derives that state from digital input 0.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using TBR.PCLINK7;
using TBR.PCLINK7.Enums;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    public abstract class SensorImpl : IHRFDevice, IPcLink7
    {
        protected ModbusPcLink7 ModbusIp;

        public abstract EstadoSensorMCA GetStatus(DadosMCA dadosMca);

        public string GetDeviceName()
        {
            return GetType().Name;
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public IDictionary<string, string> statusSensor(Dictionary<string, string> dictionary)
        {
            ModbusIp.Conectar();
            return GetStatusResult();
        }

        public void SetModbus(ModbusPcLink7 modBus)
        {
            ModbusIp = modBus;
        }

        public IDictionary<string, string> GetStatusResult()
        {
            var response = new Dictionary<string, string>();
            try
            {
                response.Add("result", GetStatus());
            }
            catch (Exception ex)
            {
                throw new Exception("PCLink7 não respondeu ao comando de status (" + DeviceName + "): " + ex.Message);
            }
            return response;
        }

        /// <summary>
        /// This overload reads fresh MCA data and passes it to the abstract overload. It throws for
        /// any state other than Ocultado or Desocultado, and GetStatusResult then wraps that
        /// exception with the device name.
        /// </summary>
        public string GetStatus()
        {
            var status = GetStatus(ModbusIp.Leitura());
            if (status == EstadoSensorMCA.Desocultado)
                return "AUSENTE";
            else if (status == EstadoSensorMCA.Ocultado)
                return "PRESENTE";

            throw new Exception(string.Format("Status de sensor desconhecido: {0}", status.ToString()));
        }
    }
}

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor0 : SensorImpl
    {
        public override EstadoSensorMCA GetStatus(DadosMCA dadosMca)
        {
            // An active input counts as covered and a deactivated one as clear; any other input
            // state becomes Indefinido, which the base class rejects.
            if (dadosMca.EstadoEntrada0 == EstadoIOMCA.Ativo)
                return EstadoSensorMCA.Ocultado;
            else if (dadosMca.EstadoEntrada0 == EstadoIOMCA.Desativado)
                return EstadoSensorMCA.Desocultado;

            return EstadoSensorMCA.Indefinido;
        }
    }
}
