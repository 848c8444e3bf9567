/*
 * Controls the traffic lights on the PCLink7 MCA. The status, open and close commands in
 * SemaforoImpl each call Conectar on the shared ModbusPcLink7 and read fresh MCA data. The four
 * subclasses only pick the external or internal light, A or B, by naming the connector calls that
 * light green or red and the DadosMCA field that holds the light's state.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using TBR.PCLINK7;
using TBR.PCLINK7.Enums;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    public abstract class SemaforoImpl : IHRFDevice, IPcLink7
    {
        protected ModbusPcLink7 ModbusIp;

        public abstract EstadoSemaforoMCA GetStatus(DadosMCA dadosMca);

        public abstract int AbrirSemaforo(MCAConnector mcaConnector, string ipMca);

        public abstract int FecharSemaforo(MCAConnector mcaConnector, string ipMca);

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
        public Dictionary<string, string> statusSemaforo(Dictionary<string, string> dictionary)
        {
            // Unlike the gate and the sensor, an unrecognised light state is reported as
            // INDEFINIDO rather than thrown.
            ModbusIp.Conectar();
            var status = GetStatus(ModbusIp.Leitura());
            return new Dictionary<string, string> { { "result", GetStatusStr(status) } };
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public Dictionary<string, string> abrirSemaforo(Dictionary<string, string> dictionary)
        {
            ModbusIp.Conectar();
            // The command is sent only when the light is not already open, so a repeated
            // abrirSemaforo sends nothing.
            if (GetStatus(ModbusIp.Leitura()) != EstadoSemaforoMCA.Aberto)
            {
                var status = AbrirSemaforo(ModbusIp.McaConnector, ModbusIp.Config.Ip);
                // Only a return of 1 counts as success. The light state is not read back
                // afterwards, so OK means the command was accepted, not that the light was seen to
                // change.
                if (status != 1)
                    throw new Exception(string.Format("Erro ao abrir {0}, retorno PCLink7: {1}", GetDeviceName(), ModbusIp.GetStatusStr(status)));
            }
            return new Dictionary<string, string> { { "result", "OK" } };
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public Dictionary<string, string> fecharSemaforo(Dictionary<string, string> dictionary)
        {
            ModbusIp.Conectar();
            // Mirrors opening: the red command is sent only when the state is not already Fechado,
            // and an undefined state also sends it.
            if (GetStatus(ModbusIp.Leitura()) != EstadoSemaforoMCA.Fechado)
            {
                var status = FecharSemaforo(ModbusIp.McaConnector, ModbusIp.Config.Ip);
                if (status != 1)
                    throw new Exception(string.Format("Erro ao fechar {0}, retorno PCLink7: {1}", GetDeviceName(), ModbusIp.GetStatusStr(status)));
            }
            return new Dictionary<string, string> { { "result", "OK" } };
        }

        private string GetStatusStr(EstadoSemaforoMCA status)
        {
            switch (status)
            {
                case EstadoSemaforoMCA.Fechado:
                    {
                        return "FECHADO";
                    }
                case EstadoSemaforoMCA.Aberto:
                    {
                        return "ABERTO";
                    }
            }

            // Any state other than Fechado or Aberto maps here.
            return "INDEFINIDO";
        }
    }
}

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7.Dispositivos
{
    /// <summary>
    /// All four light classes share the SEMAFORO device type and are told apart only by the class
    /// name used as device_id.
    /// </summary>
    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class SemaforoExternoA : SemaforoImpl
    {
        /// <summary>
        /// Opening a light means switching it to green, and closing means switching it to red; each
        /// call returns the connector's status code, which the base class checks against 1.
        /// </summary>
        public override int AbrirSemaforo(MCAConnector mcaConnector, string ipMca)
        {
            return mcaConnector.AcenderVerdeSemaforoExternoA(ipMca);
        }

        public override int FecharSemaforo(MCAConnector mcaConnector, string ipMca)
        {
            return mcaConnector.AcenderVermelhoSemaforoExternoA(ipMca);
        }

        public override EstadoSemaforoMCA GetStatus(DadosMCA dadosMca)
        {
            return dadosMca.EstadoSemaforoExternoA;
        }
    }

    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class SemaforoExternoB : SemaforoImpl
    {
        public override int AbrirSemaforo(MCAConnector mcaConnector, string ipMca)
        {
            return mcaConnector.AcenderVerdeSemaforoExternoB(ipMca);
        }

        public override int FecharSemaforo(MCAConnector mcaConnector, string ipMca)
        {
            return mcaConnector.AcenderVermelhoSemaforoExternoB(ipMca);
        }

        public override EstadoSemaforoMCA GetStatus(DadosMCA dadosMca)
        {
            return dadosMca.EstadoSemaforoExternoB;
        }
    }

    /// <summary>
    /// The internal lights follow the same pattern through the Interno connector calls and fields.
    /// </summary>
    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class SemaforoInternoA : SemaforoImpl
    {
        public override int AbrirSemaforo(MCAConnector mcaConnector, string ipMca)
        {
            return mcaConnector.AcenderVerdeSemaforoInternoA(ipMca);
        }

        public override int FecharSemaforo(MCAConnector mcaConnector, string ipMca)
        {
            return mcaConnector.AcenderVermelhoSemaforoInternoA(ipMca);
        }

        public override EstadoSemaforoMCA GetStatus(DadosMCA dadosMca)
        {
            return dadosMca.EstadoSemaforoInternoA;
        }
    }

    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class SemaforoInternoB : SemaforoImpl
    {
        public override int AbrirSemaforo(MCAConnector mcaConnector, string ipMca)
        {
            return mcaConnector.AcenderVerdeSemaforoInternoB(ipMca);
        }

        public override int FecharSemaforo(MCAConnector mcaConnector, string ipMca)
        {
            return mcaConnector.AcenderVermelhoSemaforoInternoB(ipMca);
        }

        public override EstadoSemaforoMCA GetStatus(DadosMCA dadosMca)
        {
            return dadosMca.EstadoSemaforoInternoB;
        }
    }
}
