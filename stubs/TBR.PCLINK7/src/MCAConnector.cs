// Stand-in for the PCLINK 7 SDK's MCAConnector: the LMP and the MCA boards behind it. Each board is a file of key=value
// lines named after its address in $PCLINK_DIR (default /tmp/pclink), the folder that stands for the LMP; the keys are
// DadosMCA's member names. Commands change the file, the run sets the weight and sensors there; no file, no board.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TBR.PCLINK7.Enums;

namespace TBR.PCLINK7
{
    public class MCAConnector
    {
        private const int Sucesso = 1, Falha = 0, McaNaoAdicionado = 3;
        private readonly HashSet<string> _mcas = new HashSet<string>();

        public bool Inicializado { get; private set; }

        private static string Dir
        {
            get { var dir = Environment.GetEnvironmentVariable("PCLINK_DIR"); return string.IsNullOrEmpty(dir) ? "/tmp/pclink" : dir; }
        }

        private static string Board(string ip)
        {
            return Path.Combine(Dir, ip);
        }

        public int Inicializa(int porta, string ipLmp, int timeout, string chave)
        {
            Inicializado = Directory.Exists(Dir);
            return Inicializado ? Sucesso : Falha;
        }

        public int Encerra()
        {
            _mcas.Clear();
            Inicializado = false;
            return Sucesso;
        }

        public bool AdicionaMCA(string ip)
        {
            if (!Inicializado || !File.Exists(Board(ip)))
                return false;
            _mcas.Add(ip);
            return true;
        }

        public int RemoveMCA(string ip)
        {
            return _mcas.Remove(ip) ? Sucesso : McaNaoAdicionado;
        }

        public DadosMCA RealizaLeitura(string ip)
        {
            if (!_mcas.Contains(ip))
                return null;
            var dados = new DadosMCA { PossivelDesconexao = !File.Exists(Board(ip)) };
            if (!dados.PossivelDesconexao)
                foreach (var kv in Read(ip))
                {
                    var p = typeof(DadosMCA).GetProperty(kv.Key);
                    if (p != null)
                        p.SetValue(dados, p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, kv.Value) : Convert.ChangeType(kv.Value, p.PropertyType, CultureInfo.InvariantCulture));
                }
            return dados;
        }

        private static Dictionary<string, string> Read(string ip)
        {
            return File.ReadAllLines(Board(ip)).Select(l => l.Split(new[] { '=' }, 2)).Where(kv => kv.Length == 2).ToDictionary(kv => kv[0], kv => kv[1]);
        }

        private int Set(string ip, string key, object value)
        {
            if (!_mcas.Contains(ip))
                return McaNaoAdicionado;
            if (!File.Exists(Board(ip)))
                return Falha;
            var board = Read(ip);
            board[key] = value.ToString();
            File.WriteAllLines(Board(ip), board.Select(kv => kv.Key + "=" + kv.Value));
            return Sucesso;
        }

        public int AbrirCancelaA(string ip) { return Set(ip, "EstadoCancelaA", EstadoCancelaMCA.Aberta); }
        public int AbrirCancelaB(string ip) { return Set(ip, "EstadoCancelaB", EstadoCancelaMCA.Aberta); }
        public int FecharCancelaA(string ip) { return Set(ip, "EstadoCancelaA", EstadoCancelaMCA.Fechada); }
        public int FecharCancelaB(string ip) { return Set(ip, "EstadoCancelaB", EstadoCancelaMCA.Fechada); }

        public int EscreveNoDisplayA(string ip, string mensagem, int tempo, AcaoMensagem acao) { return Set(ip, "DisplayA", mensagem); }
        public int EscreveNoDisplayB(string ip, string mensagem, int tempo, AcaoMensagem acao) { return Set(ip, "DisplayB", mensagem); }

        public int AcenderVerdeSemaforoExternoA(string ip) { return Set(ip, "EstadoSemaforoExternoA", EstadoSemaforoMCA.Aberto); }
        public int AcenderVerdeSemaforoExternoB(string ip) { return Set(ip, "EstadoSemaforoExternoB", EstadoSemaforoMCA.Aberto); }
        public int AcenderVerdeSemaforoInternoA(string ip) { return Set(ip, "EstadoSemaforoInternoA", EstadoSemaforoMCA.Aberto); }
        public int AcenderVerdeSemaforoInternoB(string ip) { return Set(ip, "EstadoSemaforoInternoB", EstadoSemaforoMCA.Aberto); }
        public int AcenderVermelhoSemaforoExternoA(string ip) { return Set(ip, "EstadoSemaforoExternoA", EstadoSemaforoMCA.Fechado); }
        public int AcenderVermelhoSemaforoExternoB(string ip) { return Set(ip, "EstadoSemaforoExternoB", EstadoSemaforoMCA.Fechado); }
        public int AcenderVermelhoSemaforoInternoA(string ip) { return Set(ip, "EstadoSemaforoInternoA", EstadoSemaforoMCA.Fechado); }
        public int AcenderVermelhoSemaforoInternoB(string ip) { return Set(ip, "EstadoSemaforoInternoB", EstadoSemaforoMCA.Fechado); }
    }

    /// <summary>One reading of an MCA board.</summary>
    public class DadosMCA
    {
        public bool PossivelDesconexao { get; set; }
        public float Liquido { get; set; }
        public EstadoBalancaMCA EstadoBalanca { get; set; }
        public EstadoCancelaMCA EstadoCancelaA { get; set; }
        public EstadoCancelaMCA EstadoCancelaB { get; set; }
        public EstadoSensorMCA EstadoSensorTransversalA { get; set; }
        public EstadoSensorMCA EstadoSensorTransversalB { get; set; }
        public EstadoSensorMCA EstadoSensorTransversalDoMeioA { get; set; }
        public EstadoSensorMCA EstadoSensorTransversalDoMeioB { get; set; }
        public EstadoSensorMCA EstadoSensorLongitudinal { get; set; }
        public EstadoSemaforoMCA EstadoSemaforoExternoA { get; set; }
        public EstadoSemaforoMCA EstadoSemaforoExternoB { get; set; }
        public EstadoSemaforoMCA EstadoSemaforoInternoA { get; set; }
        public EstadoSemaforoMCA EstadoSemaforoInternoB { get; set; }
        public EstadoIOMCA EstadoEntrada0 { get; set; }
        public EstadoIOMCA EstadoEntrada1 { get; set; }
        public EstadoIOMCA EstadoEntrada2 { get; set; }
        public EstadoIOMCA EstadoEntrada3 { get; set; }
        public EstadoIOMCA EstadoEntrada4 { get; set; }
        public EstadoIOMCA EstadoEntrada5 { get; set; }
    }
}

namespace TBR.PCLINK7.Enums
{
    public enum EstadoBalancaMCA { Estavel, Instavel }
    public enum EstadoCancelaMCA { Fechada, Aberta, Subindo, Descendo }
    public enum EstadoSemaforoMCA { Fechado, Aberto }
    public enum EstadoSensorMCA { Desocultado, Ocultado, Indefinido }
    public enum EstadoIOMCA { Desativado, Ativo }
    public enum AcaoMensagem { MensagemNaoExpira }
}
