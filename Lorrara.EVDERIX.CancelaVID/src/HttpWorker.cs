using System;
using System.Collections.Generic;
using System.Net;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.CancelaVID
{
    /// <summary>
    /// INDEFINIDO covers any page that matches neither input pattern, and any failed request.
    /// </summary>
    public enum StatusCancela { ABERTO, FECHADO, INDEFINIDO };

    /// <summary>
    /// Drives the barrier through the controller's web pages. The state is polled, so each command
    /// re-reads it before acting.
    /// </summary>
    public class HttpWorker : IHRFDevice
    {
        #region Atributos

        public Config Config = new Config();

        public StatusCancela CurrentStatus;

        #endregion

        #region Metodos

        public void AbrirCancela()
        {
            // obtem o status (aberto | fechado |indefinido
            UpdateStatus();

            // Only a closed barrier is opened, so INDEFINIDO, including a failed status read, also
            // skips the command.
            if (CurrentStatus != StatusCancela.FECHADO)
            {
                // neste caso, ação é ignorada
                return;
            }

            // Opening and closing send the same relay request. Which way the barrier moves rests
            // only on the state check above.
            var url = string.Format("http://{0}/set_relay.php&no={1}&time={2}@{3}:{4}", Config.Ip, Config.Saida, Config.Tempo,  Config.Usuario, Config.Senha);

            // envia comando para o hardware como um http (exige credenciais)
            // cria conexão dentro de um try-parse-catch pq os controladores Vid8 sempre retornam erro 401 não importa o que for enviado
            var client = new WebClient();
            try
            {
                client.OpenRead(url);
            }
            catch
            {
                // ignora os erros os 401 que o hardware retorna
            }
        }

        public void FecharCancela()
        {
            // obtem o status (aberto | fechado |indefinido
            UpdateStatus();

            // This mirrors AbrirCancela: FECHADO or INDEFINIDO skips the request.
            if (CurrentStatus != StatusCancela.ABERTO)
            {
                // neste caso, ação é ignorada
                return;
            }

            var url = string.Format("http://{0}/set_relay.php&no={1}&time={2}@{3}:{4}", Config.Ip, Config.Saida, Config.Tempo, Config.Usuario, Config.Senha);

            // envia comando para o hardware como um http (exige credenciais)
            // cria conexão dentro de um try-parse-catch pq os controladores Vid8 sempre retornam erro 401 não importa o que for enviado
            var client = new WebClient();
            try
            {
                client.OpenRead(url);
            }
            catch
            {
                // ignora os erros os 401 que o hardware retorna
            }
            
        }

        public void UpdateStatus()
        {
            // como abrir página de status a pagina não está protegida por usuario/senha, logo envia do corpo da URL
            var url = string.Format("http://{0}/iostatus.htm@{1}:{2}", Config.Ip, Config.Usuario, Config.Senha);

            var client = new WebClient();
            try
            {
                // This content is never checked: FullPage is replaced by the second request before
                // any comparison.
                string FullPage = client.DownloadString(url);

                // monta a URL para a página de status, neste caso envia o usuario senha pelo header
                url = "http://" + Config.Ip + "/status.cgi?redirect=iostatus.htm&failure=fail.htm&type=io_state_change&state=refresh";

                // From here on the client sends Basic credentials for this URI. The first request
                // above went without them.
                var cache = new CredentialCache {{new Uri(url),"Basic", new NetworkCredential(Config.Usuario, Config.Senha)}};

                client.Credentials = cache;

                FullPage = client.DownloadString(url);

                // Trecho de status Vid10:
                //
                //  <tr>
                //      <th align="left">INPUT 1:</th>
                //      <td><b>INPUT 1:</b><font color=#FF0000><b>SHORT</b></font></td>
                //  </tr>
                //  <tr>
                //      <th align="left">INPUT 2:</th>
                //       <td><b>INPUT 2:</b><font color=#0000FF><b>OPEN</b></font></td>
                //  </tr>

                if (FullPage.Contains("<td><b>INPUT 1:</b><font color=#FF0000><b>SHORT</b></font></td>") && FullPage.Contains("<td><b>INPUT 2:</b><font color=#0000FF><b>OPEN</b></font></td>"))
                {
                    // Open needs both exact fragments, INPUT 1 SHORT and INPUT 2 OPEN. Any change
                    // in markup or colour falls through to INDEFINIDO.
                    CurrentStatus = StatusCancela.ABERTO;
                }
                else
                    if (FullPage.Contains("<td><b>INPUT 1:</b><font color=#0000FF><b>OPEN</b></font></td>") && FullPage.Contains("<td><b>INPUT 2:</b><font color=#FF0000><b>SHORT</b></font></td>"))
                    {
                        // Closed is the reverse pair: INPUT 1 OPEN and INPUT 2 SHORT.
                        CurrentStatus = StatusCancela.FECHADO;

                    }
                    else
                    {
                        CurrentStatus = StatusCancela.INDEFINIDO;
                    }
            }
            catch
            {
                // em caso de erro
                CurrentStatus = StatusCancela.INDEFINIDO;
            }

        }

        #endregion

        #region Metodos para persistencia

        public override void setConfig(byte[] data)
        {
            // An empty payload leaves every current value in place. Any other payload overwrites
            // all five fields.
            if (data.Length == 0)
            {
                return;
            }

            // extrai parametros da configuração
            Config.Ip = XMLTools.extractStringParam(data, "ip");
            Config.Saida = XMLTools.extractStringParam(data, "saida");
            Config.Tempo = XMLTools.extractIntParam(data, "tempo");
            Config.Usuario = XMLTools.extractStringParam(data, "usuario");
            Config.Senha = XMLTools.extractStringParam(data, "senha");
        }

        /// <summary>
        /// The keys match the names setConfig reads, with device_id added.
        /// </summary>
        public override byte[] getConfig()
        {
            // cria XML de resposta
            var retDados = new Dictionary<string, string>
                               {
                                   {"device_id", DeviceName},
                                   {"ip", Config.Ip},
                                   {"saida", Config.Saida},
                                   {"tempo", Convert.ToString(Config.Tempo)},
                                   {"usuario", Config.Usuario},
                                   {"senha", Config.Senha}
                               };

            return XMLTools.createSuccessResponse(retDados);       
        }

        #endregion
    }
}
