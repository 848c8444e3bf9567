/*
 * Drives a barrier gate on the PCLink7 MCA and reports whether it is open or closed. Each command
 * in CancelaImpl calls Conectar on the shared ModbusPcLink7 first. CancelaA and CancelaB only
 * choose the connector calls and DadosMCA fields for gate A or gate B. Opening and closing send
 * the command, then poll the MCA in a bounded retry loop until the gate is seen in the target
 * state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Lorrara.EVDERIX.Lib;
using TBR.PCLINK7;
using TBR.PCLINK7.Enums;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    public abstract class CancelaImpl : IHRFDevice, IPcLink7
    {
        /// <summary>
        /// The coarse state returned to callers; a moving gate is folded into the state it is
        /// heading for.
        /// </summary>
        public enum StatusCancela
        {
            ABERTO,
            FECHADO
        }

        protected ModbusPcLink7 ModbusIp;

        public abstract void Abrir(MCAConnector mcaConnector, string ipMca);

        public abstract void Fechar(MCAConnector mcaConnector, string ipMca);

        public abstract EstadoCancelaMCA GetStatus(DadosMCA dadosMca);

        public abstract EstadoSensorMCA GetStatusSensor(DadosMCA dadosMca);

        public string GetDeviceName()
        {
            return GetType().Name;
        }

        public void SetModbus(ModbusPcLink7 modBus)
        {
            ModbusIp = modBus;
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public IDictionary<string, string> statusCancela(Dictionary<string, string> dictionary)
        {
            ModbusIp.Conectar();
            return GetStatusResult();
        }

        /// <summary>
        /// Wraps any read or mapping failure in a message that names this device, so the caller can
        /// see which gate failed to answer.
        /// </summary>
        public IDictionary<string, string> GetStatusResult()
        {
            var response = new Dictionary<string, string>();
            try
            {
                response.Add("result", GetStatus().ToString());
            }
            catch (Exception ex)
            {
                throw new Exception("PCLink7 não respondeu ao comando de status (" + DeviceName + "): " + ex.Message);
            }
            return response;
        }

        public StatusCancela GetStatus()
        {
            var status = GetStatus(ModbusIp.Leitura());
            // Subindo counts as open and Descendo as closed, so a gate that is still moving is
            // already reported in its target state; any other value throws.
            if (status == EstadoCancelaMCA.Aberta || status == EstadoCancelaMCA.Subindo)
                return StatusCancela.ABERTO;
            else if (status == EstadoCancelaMCA.Fechada || status == EstadoCancelaMCA.Descendo)
                return StatusCancela.FECHADO;

            throw new Exception(string.Format("Status de cancela desconhecido: {0}", status.ToString()));
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public IDictionary<string, string> abrirCancela(Dictionary<string, string> dictionary)
        {
            var response = new Dictionary<string, string> { { "result", "OK" } };
            ModbusIp.Conectar();
            // Runs up to three rounds: return if the gate is already open, send the open command,
            // then check the transverse sensor three times at 900 ms. In the worst case that is 9
            // polls and about 8.1 s of sleeping before the final check.
            for (int j = 0; j < 3; j++)
            {
                if (GetStatus() == StatusCancela.ABERTO)
                    return response;

                Abrir(ModbusIp.McaConnector, ModbusIp.Config.Ip);
                for (int i = 0; i < 3; i++)
                {
                    Thread.Sleep(900);
                    // Opening is confirmed by the transverse sensor reading Ocultado, not by the
                    // gate state, which is checked only at the start of each round and after the
                    // loop.
                    if (GetStatusSensor(ModbusIp.Leitura()) == EstadoSensorMCA.Ocultado)
                        return response;
                }
            }

            if(GetStatus() == StatusCancela.ABERTO)
                return response;

            throw new Exception("Cancela não abriu a tempo");
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public IDictionary<string, string> fecharCancela(Dictionary<string, string> dictionary)
        {
            var response = new Dictionary<string, string> { { "result", "OK" } };
            ModbusIp.Conectar();
            // Uses the same three-by-three retry as opening, but each poll confirms through the
            // gate state rather than the sensor.
            for (int j = 0; j < 3; j++)
            {
                if (GetStatus() == StatusCancela.FECHADO)
                    return response;

                Fechar(ModbusIp.McaConnector, ModbusIp.Config.Ip);
                for (int i = 0; i < 3; i++)
                {
                    Thread.Sleep(900);
                    if (GetStatus() == StatusCancela.FECHADO)
                        return response;
                }
            }

            if (GetStatus() == StatusCancela.FECHADO)
                return response;

            // Reached when three close commands and the final check all leave the gate not
            // reported as closed; an unknown gate state throws earlier from GetStatus instead.
            throw new Exception("Cancela não fechou a tempo");
        }
    }
}

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7.Dispositivos
{
    /// <summary>
    /// Both subclasses share the CANCELA device type; init registers each under its class name,
    /// CancelaA or CancelaB, and that name is the device_id callers send.
    /// </summary>
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class CancelaA : CancelaImpl
    {
        public override void Abrir(MCAConnector mcaConnector, string ipMca)
        {
            mcaConnector.AbrirCancelaA(ipMca);
        }

        public override void Fechar(MCAConnector mcaConnector, string ipMca)
        {
            mcaConnector.FecharCancelaA(ipMca);
        }

        public override EstadoCancelaMCA GetStatus(DadosMCA dadosMca)
        {
            return dadosMca.EstadoCancelaA;
        }

        public override EstadoSensorMCA GetStatusSensor(DadosMCA dadosMca)
        {
            return dadosMca.EstadoSensorTransversalA;
        }
    }

    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class CancelaB : CancelaImpl
    {
        public override void Abrir(MCAConnector mcaConnector, string ipMca)
        {
            mcaConnector.AbrirCancelaB(ipMca);
        }

        public override void Fechar(MCAConnector mcaConnector, string ipMca)
        {
            mcaConnector.FecharCancelaB(ipMca);
        }

        public override EstadoCancelaMCA GetStatus(DadosMCA dadosMca)
        {
            return dadosMca.EstadoCancelaB;
        }

        public override EstadoSensorMCA GetStatusSensor(DadosMCA dadosMca)
        {
            return dadosMca.EstadoSensorTransversalB;
        }
    }
}
