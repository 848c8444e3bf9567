/*
 * Reads the scale weight from PCLink7 MCA data and reports it with a stable or unstable status.
 * The capturarPeso command in BalancaImpl connects through the shared ModbusPcLink7 and reads
 * once, then asks the subclass which DadosMCA fields hold the state and the weight; Balanca uses
 * EstadoBalanca and Liquido. One special config_id skips the hardware and returns simulated
 * readings driven by static timing state.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using TBR.PCLINK7;
using TBR.PCLINK7.Enums;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    public abstract class BalancaImpl : IHRFDevice, IPcLink7
    {
        protected ModbusPcLink7 ModbusIp;
        /// <summary>
        /// Static, so the simulated cycle is shared by every scale instance in the process; it
        /// records when the simulated weight last changed.
        /// </summary>
        static DateTime _dataTeste = DateTime.Now;
        static int _pesoTeste;
        static bool _isEstavel;

        public abstract EstadoBalancaMCA GetStatus(DadosMCA dadosMca);

        public abstract float GetPeso(DadosMCA dadosMca);

        public string GetDeviceName()
        {
            return GetType().Name;
        }

        public void SetModbus(ModbusPcLink7 modBus)
        {
            ModbusIp = modBus;
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("status", "peso")]
        [EVDERIXCmdRequestParams]
        public Dictionary<string, string> capturarPeso(Dictionary<string, string> dictionary)
        {
            // The value goes through ToUpper before the comparison, so any casing of the literal
            // selects the simulation.
            if (dictionary.ContainsKey("config_id") && dictionary["config_id"].ToUpper() == "LORRARA")
                return SimulacaoPeso();

            ModbusIp.Conectar();
            var retorno = ModbusIp.Leitura();
            var status = GetStatus(retorno);
            // Only stable and unstable readings yield a weight; every other state falls through to
            // the exception, which names that state.
            if (status == EstadoBalancaMCA.Estavel || status == EstadoBalancaMCA.Instavel)
            {
                var res = new Dictionary<string, string>();
                var peso = GetPeso(retorno);
                res.Add("status", GetStatusStr(status));
                // Math.Round uses banker's rounding here, so 12.5 becomes 12 and 13.5 becomes 14
                // before the integer is sent.
                res.Add("peso", Convert.ToInt32(Math.Round(peso)).ToString());
                return res;
            }
            throw new Exception(string.Format("Erro ao capturar peso, estado da balança no PCLink7: {0}", status));
        }

        Dictionary<string, string> SimulacaoPeso()
        {
            var peso = 0;
            var status = "Estável";
            // A nonzero weight is held for more than 8 s before it drops to zero, and zero is held
            // for more than 4 s before a new weight in 6000..49999 is drawn.
            if ((DateTime.Now.Subtract(_dataTeste).TotalSeconds > 8 && _pesoTeste != 0) || (DateTime.Now.Subtract(_dataTeste).TotalSeconds > 4 && _pesoTeste == 0))
            {
                if (_pesoTeste == 0)
                    _pesoTeste = new Random().Next(6000, 50000);
                else
                {
                    _pesoTeste = 0;
                    // The flag flips on each drop to zero, so the empty phases alternate between a
                    // stable zero and unstable random noise; since the flag starts false, the
                    // first phase is noisy.
                    _isEstavel = !_isEstavel;
                }
                _dataTeste = DateTime.Now;
            }
            peso = _pesoTeste;
            if (_pesoTeste == 0 && !_isEstavel)
            {
                status = "Instável";
                peso = new Random().Next(0, 50000);
            }

            return new Dictionary<string, string> { { "status", status }, { "peso", peso.ToString() } };
        }

        private string GetStatusStr(EstadoBalancaMCA status)
        {
            switch (status)
            {
                case EstadoBalancaMCA.Estavel: return "Estável";
                case EstadoBalancaMCA.Instavel: return "Instável";
            }
            return null;
        }
    }
}

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "BALANCA")]
    public class Balanca : BalancaImpl
    {
        public override float GetPeso(DadosMCA dadosMca)
        {
            return dadosMca.Liquido;
        }

        public override EstadoBalancaMCA GetStatus(DadosMCA dadosMca)
        {
            return dadosMca.EstadoBalanca;
        }
    }
}
