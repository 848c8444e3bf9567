/*
 * Validates a product licence against a remote server and falls back to an encrypted local copy
 * when the server cannot be reached. Public entry points load the encrypted configuration, show a
 * configuration dialog when it is missing, then call LoadLicenca. They retry after deleting files
 * when the user agrees to reload. LoadLicenca queries the server and activates the product when
 * the reply status is NOT_ACTIVATED. It caches every reply, licence or error, encrypted in the
 * licence file. On a network failure it reads that cache and applies a tolerance window measured
 * from the day-check timestamp file. Static state shared across calls: ProductName,
 * IsEnableCheckPerDay and Util.ConfigExecuted, so SetProductName and EnableCheckPerDay must run
 * before validation to take effect.
 */
using LicenceControl.Entity;
using LicenceControl.Tools;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LicenceControl.Helper
{
    public class LicenceHelper
    {
        /// <summary>
        /// Base address used when Configuracao.UrlMus is empty. A 401 reply is treated as an
        /// authentication failure only when its address contains this value.
        /// </summary>
        private const string DEFAULT_URL_MUS = "https://apps.pelrivo.example/mus/rest/MUSExternal/";
        private const string ACTIVATE_ACTION = "ativarProduto";
        private const string SEARCH_ACTION = "consultarLicenca";
        private const string ACTIVATE_DEVICE_ACTION = "ativarDispositivo";
        private const string REMOVE_DEVICE_ACTION = "removerDispositivo";
        /// <summary>
        /// Query templates fill their placeholders in string.Format argument order. Each begins
        /// with "?" because InvokeRest appends further parameters with "&amp;".
        /// </summary>
        private const string PARAMS_DEVICE = "?ChaveLicenca={0}&Identificador={1}&NmProduto={2}&CdEmpresa={3}&NmDispositivo={4}&NmComponente={5}&IdDispositivo={6}";
        private const string PARAMS_ATIVACAO = "?ChaveLicenca={0}&Identificador={1}&NmProduto={2}&CdEmpresa={3}";
        private const string PARAMS_CONSULTA = "?ChaveLicenca={0}&NmProduto={1}&CdEmpresa={2}&NrUsuarios={3}&Identificador={4}&TipoValidacaoUsuario={5}";

        /// <summary>
        /// Resolved next to the executable by GetConfigFileName. The configuration dialog,
        /// migration and reload paths all read, write or delete it there.
        /// </summary>
        public const string CONFIG_FILE = "licc.info"; // Arquivo de configuração que contém: chaveLicenca, nmProduto, cdEmpresa, login, senha, caminhoLicenca
        /// <summary>
        /// Older configuration format; ExistFileConfigAnt converts it into CONFIG_FILE and then
        /// deletes it.
        /// </summary>
        private const string CONFIG_FILE_ANT = "config.info"; // Arquivo de configuração (Antigo)
        /// <summary>
        /// Holds the last server reply, encrypted, either a licenca or an erro document, and serves
        /// as the offline fallback.
        /// </summary>
        public const string INFO_FILE = "lic.info"; // Arquivo de licença

        #region Propriedades Internas
        public static string LastUrl { get; set; }
        #endregion
        #region Métodos Públicos
        /// <summary>
        /// Verifica licença
        /// </summary>
        /// <returns>Retorna propriedades da licença</returns>
        public static Licenca ValidarLicenca()
        {
            // Zero users means the offline user-limit check cannot block, because zero is never
            // above a non-negative maximum.
            return ValidarLicenca(0, Util.TipoValidacaoUsuario.QUANTIA_LOGADO);
        }
        /// <summary>
        /// Verifica licença WEB
        /// </summary>
        /// <param name="configFileName"></param>
        /// <param name="nrUsuarios"></param>
        /// <param name="tipoValidacaoUsuario"></param>
        /// <returns></returns>
        public static Licenca ValidarLicencaWeb(string configFileName, int nrUsuarios, Util.TipoValidacaoUsuario tipoValidacaoUsuario)
        {
            // Reads configuration from the caller's path instead of the executable directory.
            // Decryption or XML failures surface as ReloadFilesException, which is not caught
            // here.
            string configXml = DecryptFromFile(configFileName);
            Configuracao config = (Configuracao)LoadObjectFromXml(configXml, typeof(Configuracao));

            if (!string.IsNullOrEmpty(ProductName))
            {
                // A product mismatch deletes the caller's configuration file, so the next run must
                // be configured again.
                if (config.NmProduto != ProductName)
                {
                    File.Delete(configFileName);
                    throw new InvalidDataException($"Licença informada ({config.NmProduto}) não corresponde ao Produto: {ProductName}");
                }

            }
            // Task.Run moves the async load to the thread pool before blocking with Wait, so
            // LoadLicenca's awaits do not need the caller's thread. Failures arrive wrapped in
            // AggregateException.
            var task = Task.Run(() => LoadLicenca(AppDomain.CurrentDomain.BaseDirectory.ToString() + LicenceHelper.INFO_FILE, config, nrUsuarios, tipoValidacaoUsuario));
            task.Wait();
            object licenca = task.Result;

            if (licenca is LicencaErro erro) // Se for do tipo LicencaErro, é uma mensagem de erro
            {
                // Deletes the configuration at the executable-directory path from
                // GetConfigFileName, which need not be configFileName.
                File.Delete(LicenceHelper.GetConfigFileName());
                throw new Exception(erro.Mensagem);
            }
            return licenca as Licenca;
        }
        /// <summary>
        /// Ativa dispositivo
        /// </summary>
        /// <param name="nomeComponente"></param>
        /// <param name="idDispositivo"></param>
        /// <param name="nmDispositivo"></param>
        /// <returns></returns>
        public static async Task<Licenca> AtivarDispositivo(string nomeComponente, string idDispositivo, string nmDispositivo)
        {
            // The ValidarLicenca call acts only as a gate: it throws when the licence is invalid
            // under the VOLUME_CADASTRO rule, and its result is discarded.
            Configuracao config = LoadConfig();

            ValidarLicenca(0, Util.TipoValidacaoUsuario.VOLUME_CADASTRO);

            string strLicenca = await (new StreamReader(await InvokeRest(config,
                                                                   string.Format(LicenceHelper.PARAMS_DEVICE, config.ChaveLicenca, CriptoUtil.GetIdentKey(),
                                                                                 config.NmProduto, config.CdEmpresa, nmDispositivo, nomeComponente, idDispositivo),
                                                                   LicenceHelper.ACTIVATE_DEVICE_ACTION))).ReadToEndAsync();
            // Server replies are told apart by substring: any reply that contains <erro> is read
            // as LicencaErro and its message is thrown.
            if (strLicenca.Contains("<erro>"))
                throw new Exception(((LicencaErro)LoadObjectFromXml(strLicenca, typeof(LicencaErro))).Mensagem);

            return (Licenca)LoadObjectFromXml(strLicenca, typeof(Licenca));
        }
        /// <summary>
        /// Remover dispositivo
        /// </summary>
        /// <param name="nmDispositivo"></param>
        /// <param name="nomeComponente"></param>
        /// <returns></returns>
        public static async Task<Licenca> RemoverDispositivo(string nomeComponente, string idDispositivo, string nmDispositivo)
        {
            Configuracao config = LoadConfig();

            // Uses the same parameter template as device activation and differs only in action
            // name. Unlike activation, no licence validation runs first.
            string strLicenca = await (new StreamReader(await InvokeRest(config,
                                                                   string.Format(LicenceHelper.PARAMS_DEVICE, config.ChaveLicenca, CriptoUtil.GetIdentKey(),
                                                                                 config.NmProduto, config.CdEmpresa, nmDispositivo, nomeComponente, idDispositivo),
                                                                   LicenceHelper.REMOVE_DEVICE_ACTION))).ReadToEndAsync();
            if (strLicenca.Contains("<erro>"))
                throw new Exception(((LicencaErro)LoadObjectFromXml(strLicenca, typeof(LicencaErro))).Mensagem);

            return (Licenca)LoadObjectFromXml(strLicenca, typeof(Licenca));
        }

        /// <summary>
        /// Verifica licença com base no número de usuários informado como parâmetro.
        ///  tipoValidacaoUsuario : verifica se deve validar pela quantidade de usuários cadastrados ou quantidade
        ///                         de usuário logados
        /// </summary>
        /// <param name="nrUsuarios"></param>
        /// <returns></returns>
        public static Licenca ValidarLicenca(int nrUsuarios, Util.TipoValidacaoUsuario tipoValidacaoUsuario)
        {
            try
            {
                // LoadLicenca returns either a Licenca or a LicencaErro.
                // CheckLicenceAndReloadConfig returns true for a licence and throws for errors the
                // user does not choose to reload.
                object licenca = LoadLicenca(LoadConfig(), nrUsuarios, tipoValidacaoUsuario);
                if (!CheckLicenceAndReloadConfig(licenca))
                    return ValidarLicenca(nrUsuarios, tipoValidacaoUsuario);
                return licenca as Licenca;
            }
            catch (ReloadFilesException re)
            {
                // Task.Wait wraps failures from the licence load in AggregateException, so this
                // catch sees ReloadFilesException thrown directly, as from LoadConfig. When the
                // user accepts, both files are gone and validation starts over.
                if (ReloadConfigInfo(re))
                    return ValidarLicenca(nrUsuarios, tipoValidacaoUsuario);
                // Rethrows the underlying decryption or XML error when there is one, otherwise the
                // wrapper itself.
                throw re.InnerException ?? re;
            }
            finally
            {
                // Clears the flag that LoadLicenca checks on a network failure, so one call's
                // value does not carry into the next validation.
                Util.ConfigExecuted = false;
            }
        }
        #endregion

        #region Outros Métodos
        #region Criptografia
        /// <summary>
        /// Descriptografa arquivo
        /// Lança ReloadFilesException
        /// </summary>
        /// <param name="fileNameLic"></param>
        /// <returns></returns>
        private static string DecryptFromFile(string fileNameLic)
        {
            try
            {
                // Any failure becomes ReloadFilesException, which ValidarLicenca turns into an
                // offer to delete and reload the files.
                return CriptoUtil.DecryptFromFile(fileNameLic);
            }
            catch (Exception ex)
            {
                throw new ReloadFilesException("Dados Inválidos.", ex);
            }
        }

        /// <summary>
        /// Carrega objeto a partir do xml (inner xml)
        /// Lança ReloadFilesException
        /// </summary>
        /// <param name="content"></param>
        /// <param name="TipoObj"></param>
        /// <returns></returns>
        private static object LoadObjectFromXml(string content, Type TipoObj)
        {
            try
            {
                // Same wrapping as DecryptFromFile, so malformed XML from the server or from disk
                // follows the same reload path.
                return Util.LoadObjectFromXml(content, TipoObj);
            }
            catch (Exception ex)
            {
                throw new ReloadFilesException("Dados Inválidos.", ex);
            }
        }

        private static object LoadLicenca(Configuracao configuracao, int nrUsuarios, Util.TipoValidacaoUsuario tipoValidacao)
        {
            // Synchronous wrapper over the async overload, using the same thread-pool-and-Wait
            // pattern as ValidarLicencaWeb, with the licence file next to the executable.
            var task = Task.Run(() => LoadLicenca(GetInfoFileName(), configuracao, nrUsuarios, tipoValidacao));
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// Returns a Licenca or a LicencaErro, and callers type-test the result. An online success
        /// rewrites the licence file. A null licenca after the try block means the cached file must
        /// be used.
        /// </summary>
        private static async Task<object> LoadLicenca(string fileNameLic, Configuracao configuracao, int nrUsuarios, Util.TipoValidacaoUsuario tipoValidacao)
        {
            Licenca licenca = null;
            string alerta = null;
            try
            {
                // IsCheckLicence returns true only when per-day checking is on and today's check
                // already succeeded. It is off by default, so the server is queried on every call
                // unless the licence file is missing.
                if (!File.Exists(fileNameLic) || !IsCheckLicence())
                {
                    Stream streamLicenca = await InvokeRest(configuracao,
                                                            string.Format(LicenceHelper.PARAMS_CONSULTA, configuracao.ChaveLicenca,
                                                                                                         configuracao.NmProduto,
                                                                                                         configuracao.CdEmpresa,
                                                                                                         nrUsuarios,
                                                                                                         CriptoUtil.GetIdentKey(), tipoValidacao.ToString()),
                                                            LicenceHelper.SEARCH_ACTION);

                    // With no stream, licenca stays null and the cached file is used further down.
                    if (streamLicenca != null)
                    {
                        string strLicenca = await (new StreamReader(streamLicenca, System.Text.Encoding.UTF8)).ReadToEndAsync();

                        if (strLicenca.Contains("<erro>"))
                        {
                            if (File.Exists(fileNameLic))
                                File.Delete(fileNameLic);
                            // The error reply overwrites the cached licence before it is parsed,
                            // so later offline runs read this error back with IsFromFile set.
                            CriptoUtil.CryptoToFile(fileNameLic, strLicenca);

                            LicencaErro erro = (LicencaErro)LoadObjectFromXml(strLicenca, typeof(LicencaErro));
                            // NOT_ACTIVATED triggers an activation request. A successful reply
                            // falls through to the end, where the licence replaces the stored
                            // error in the file.
                            if (erro.Status == "NOT_ACTIVATED")
                            {
                                streamLicenca = await InvokeRest(configuracao, string.Format(LicenceHelper.PARAMS_ATIVACAO, configuracao.ChaveLicenca, CriptoUtil.GetIdentKey(), configuracao.NmProduto, configuracao.CdEmpresa), LicenceHelper.ACTIVATE_ACTION);
                                strLicenca = await (new StreamReader(streamLicenca)).ReadToEndAsync();
                                if (strLicenca.Contains("<erro>"))
                                    return LoadObjectFromXml(strLicenca, typeof(LicencaErro));
                                else
                                    licenca = (Licenca)LoadObjectFromXml(strLicenca, typeof(Licenca));
                            }
                            else
                                return erro; // Restringir acesso
                        }
                        else if (strLicenca.Contains("<licenca>"))
                        {
                            licenca = (Licenca)LoadObjectFromXml(strLicenca, typeof(Licenca));
                            // Records the time of the successful online check, which both
                            // IsCheckLicence and the offline tolerance window rely on. The
                            // activation path does not record it.
                            CheckDayFile();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches every failure of the online path, parse errors included. Only an inner
                // WebException supplies the status and response used below.
                string messageEx = ex.Message;
                WebResponse response = null;
                WebExceptionStatus? webExceptionStatus = null;
                if (ex.InnerException != null && ex.InnerException is WebException)
                {
                    var webException = ex.InnerException as WebException;
                    messageEx = webException.Message;
                    webExceptionStatus = webException.Status;
                    if (webException.Response != null)
                        response = webException.Response;
                }

                // A 401 from the default server aborts with UnauthorizedException instead of
                // falling back to the cached copy.
                if (webExceptionStatus == WebExceptionStatus.ProtocolError &&
                    response != null &&
                     response.ResponseUri != null && response.ResponseUri.ToString().ToLower().Contains(LicenceHelper.DEFAULT_URL_MUS.ToLower()) &&
                    ((HttpWebResponse)response).StatusCode == HttpStatusCode.Unauthorized)
                    throw new UnauthorizedException("Falha na autenticação com servidor do MUS (Lorrara Update Server)", ex);

                // Verifica interrupção de comunicação
                if (Util.ConfigExecuted)
                {
                    File.Delete(GetConfigFileName());
                    throw new LicenceException($"Não foi possível verificar a licença : {messageEx}\n{ (response != null ? response.ResponseUri.ToString() : webExceptionStatus?.ToString())}", ex);
                }

                // Verifica se ultrapassou a quantidade de dias de tolerância
                int diasToleranciaConsulta = 0;
                try
                {
                    // Any failure here is swallowed and leaves the tolerance at 0, which skips the
                    // window check. The cached-file path below then decides the outcome.
                    if (File.Exists(fileNameLic))
                    {
                        string licencaCript = DecryptFromFile(fileNameLic);
                        if (!licencaCript.Contains("<erro>"))
                        {
                            Licenca lic = (Licenca)LoadObjectFromXml(licencaCript, typeof(Licenca));
                            diasToleranciaConsulta = GetDiasToleranciaConsulta(lic);
                        }
                    }
                }
                catch { }
                if (diasToleranciaConsulta > 0)
                {
                    DateTime dataUltimaChecagemOnline = GetDataUltimaChecagemOnline();
                    // A missing day-check file gives DateTime.MinValue, so the day count far
                    // exceeds any tolerance and the call throws.
                    int dias = DateTime.Now.Subtract(dataUltimaChecagemOnline).Days;
                    if (dias > diasToleranciaConsulta)
                        throw new LicenceException($"Não foi possível verificar a licença : {messageEx}\n{ (response != null ? response.ResponseUri.ToString() : webExceptionStatus?.ToString())}", ex);
                    else
                    {
                        // With a tolerance of 20 and 18 whole days since the last check,
                        // diasRestantes is 2 and the warning says 3 days. At 21 days the call
                        // throws.
                        int diasRestantes = diasToleranciaConsulta - dias;
                        // Only the last three days of the window produce a warning; earlier
                        // offline runs pass silently.
                        if (diasRestantes <= 2)
                            alerta = $"Não foi possível verificar a licença, resta(m) {diasRestantes + 1} dia(s) até que o acesso seja bloqueado. Por gentileza, verifique sua conexão com a internet e contate o suporte da Lorrara. \nErro: {messageEx}. {( response != null ? response.ResponseUri.ToString() : webExceptionStatus?.ToString() )}.";
                    }
                }
            }
            if (licenca == null)
            {
                if (!File.Exists(fileNameLic))
                    throw new LicenceException("O Arquivo de licença não foi localizado");
                // A corrupt file throws ReloadFilesException here, outside the try block.
                string licenca2 = DecryptFromFile(fileNameLic);
                if (licenca2.Contains("<erro>"))
                {
                    LicencaErro licencaErro2 = (LicencaErro)LoadObjectFromXml(licenca2, typeof(LicencaErro));
                    // Marks the error so CheckLicenceAndReloadConfig offers to reload the
                    // configuration instead of failing outright.
                    licencaErro2.IsFromFile = true;
                    return licencaErro2;
                }
                licenca = (Licenca)LoadObjectFromXml(licenca2, typeof(Licenca));
                // Offline copies get only local checks, expiry and user limit, since the server
                // did not confirm them this time.
                object objErro = ValidationHelper.ValidateLocalLicence(licenca, nrUsuarios, tipoValidacao);
                if (objErro is LicencaErro)
                    return objErro;
                licenca = (Licenca)objErro;
            }
            else
            {
                string licencaXml = Util.LoadXmlFromObject(licenca).InnerXml;
                // Only a licence obtained from the server reaches this branch, so the file always
                // holds the latest online reply.
                CriptoUtil.CryptoToFile(fileNameLic, licencaXml);
            }
            // Alerta is non-null only when the cached copy was used during the last days of the
            // tolerance window.
            licenca.Alerta = alerta;
            return licenca;
        }

        #endregion

        #region Ler Configurações
        /// <summary>
        /// Carrega configuração, se o arquivo de configuração não
        /// existir, é chamado a popup de configuração.
        /// Se não existir o arquivo de configuração a exceção será lançada
        /// </summary>
        /// <returns></returns>
        private static Configuracao LoadConfig()
        {
            Configuracao configuracao = null;

            string fileNameConfig = GetConfigFileName();

            // ExistFileConfigAnt migrates an old-format file as a side effect. The dialog appears
            // only when neither format exists.
            if (!File.Exists(fileNameConfig) && !ExistFileConfigAnt()) // Se não existir o arquivo de configuração, então carrega a janela de configuração
            {
                ConfigLic configLic = new ConfigLic();
                // The file is deleted when the dialog ends without OK. The existence check that
                // follows then throws NoConfigurationException.
                if (configLic.ShowDialog() != DialogResult.OK && File.Exists(fileNameConfig)) // Se não foi finalizada a janela com OK, remove o arquivo
                    File.Delete(fileNameConfig);
            }
            else
                Util.ConfigExecuted = false;

            if (!File.Exists(fileNameConfig)) // Verifica se o arquivo de configuração foi criado, lança exceção caso contrário
                throw new NoConfigurationException("Configuração de licença não encontrada");

            // Chama método para obter arquivo criptografado.
            // Caso o arquivo esteja corrompido será tratado lá
            configuracao = (Configuracao)LoadObjectFromXml(DecryptFromFile(fileNameConfig), typeof(Configuracao));

            // When SetProductName was never called or was given an empty name, any product in the
            // configuration is accepted.
            if (!string.IsNullOrEmpty(ProductName))
            {
                if (configuracao.NmProduto != ProductName)
                {
                    File.Delete(fileNameConfig);
                    throw new InvalidDataException($"Licença informada ({configuracao.NmProduto}) não corresponde ao Produto: {ProductName}");
                }
            }

            return configuracao;
        }

        /// <summary>
        /// Define o nome do produto
        /// </summary>
        /// <param name="productName"></param>
        public static void SetProductName(string productName)
        {
            // Must be called before validation, because LoadConfig and ValidarLicencaWeb compare
            // the configuration's NmProduto against this value.
            ProductName = productName;
        }
        /// <summary>
        /// Habilita ou desabilita a consulta da licença por dia.
        /// Por padrão é desabilitado.
        /// </summary>
        /// <param name="enable"></param>
        public static void EnableCheckPerDay(bool enable = true)
        {
            IsEnableCheckPerDay = enable;
        }

        /// <summary>
        /// False by default, which makes LoadLicenca query the server on every validation.
        /// </summary>
        internal static bool IsEnableCheckPerDay { get; set; }
        /// <summary>
        /// Retorna o nome do produto.
        /// O nome do produto é definido pelo método SetProductName.
        /// </summary>
        public static string ProductName { get; private set; }


        /// <summary>
        /// Checa se o arquivo de configuração anterior ainda existe, e caso exista o mesmo será atualizado
        /// e o arquivo antigo será removido
        /// </summary>
        /// <returns></returns>
        private static bool ExistFileConfigAnt()
        {
            // Returns true only once the old file has been re-encrypted into CONFIG_FILE. Any
            // failure before that returns false, which leads LoadConfig to show the configuration
            // dialog.
            string fileConfigAnt = GetConfigFileName(true);

            if (!File.Exists(fileConfigAnt))
                return false;

            try
            {
                // apaga arquivo descriptografado anterior na pasta de temp
                string tmpDecriptPath = Path.Combine(Path.GetTempPath(), "config.decript");

                if (File.Exists(tmpDecriptPath))
                    File.Delete(tmpDecriptPath);

                // Decrypts the old file into a temporary plaintext file, keyed by the same
                // identifier that is sent to the server as Identificador.
                CriptoUtil.DecryptFileAnt(fileConfigAnt, tmpDecriptPath, CriptoUtil.GetIdentKey());

                string conteudo = File.ReadAllText(tmpDecriptPath);

                CriptoUtil.CryptoToFile(LicenceHelper.GetConfigFileName(), conteudo);

                File.Delete(tmpDecriptPath);

                try
                {
                    // Failure to delete the old file is ignored, since the new file already
                    // exists. An old file left behind is migrated again on a later run only if the
                    // new one is missing.
                    File.Delete(fileConfigAnt);
                }
                catch
                {
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Paths
        /// <summary>
        /// Executável
        /// </summary>
        /// <returns></returns>
        internal static string GetExecutablePath()
        {
            // Both configuration and licence files live in this directory, while ValidarLicencaWeb
            // uses the AppDomain base directory for the licence file instead.
            string executablePath = Path.GetDirectoryName(Application.ExecutablePath);
            if (string.IsNullOrEmpty(executablePath))
                throw new LicenceException("Diretório aplicação não localizado.");
            return executablePath;
        }

        /// <summary>
        /// Arquivo de configuração
        /// </summary>
        /// <param name="isConfigFileAnt">Verifica se traz o arquivo da configuração antiga</param>
        /// <returns>Retorna caminho completo do arquivo de configuração</returns>
        internal static string GetConfigFileName(bool isConfigFileAnt = false)
        {
            return Path.Combine(LicenceHelper.GetExecutablePath(), isConfigFileAnt ? LicenceHelper.CONFIG_FILE_ANT : LicenceHelper.CONFIG_FILE);
        }

        /// <summary>
        /// Arquivo de informação
        /// </summary>
        internal static string GetInfoFileName()
        {
            return Path.Combine(LicenceHelper.GetExecutablePath(), LicenceHelper.INFO_FILE);
        }
        #endregion

        #region REST
        /// <summary>
        /// Each call creates its own HttpClient with Basic authentication built from Login and
        /// Senha and a five-second timeout. EnsureSuccessStatusCode turns non-2xx replies into
        /// exceptions, which LoadLicenca handles as network failures.
        /// </summary>
        private static async Task<Stream> InvokeRest(Configuracao configuracao, string parameters, string action)
        {
            using (HttpClient client = new HttpClient())
            {
                byte[] authBuffer = Encoding.ASCII.GetBytes(configuracao.Login + ":" + configuracao.Senha);
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(authBuffer));
                client.Timeout = TimeSpan.FromSeconds(5);
                // The action name is appended straight onto the base address, so a custom UrlMus
                // has to end as the default does, with a slash. Host, user and IP follow the
                // template parameters.
                var response = await client.GetAsync((string.IsNullOrEmpty(configuracao.UrlMus) ? DEFAULT_URL_MUS : configuracao.UrlMus) + action + parameters + "&Host=" + System.Environment.MachineName + "&UserName=" + System.Environment.UserName + "&IpLocal=" + Util.GetIP());
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStreamAsync();
            }
        }
        #endregion

        /// <summary>
        /// Checa a licença; se o erro veio do arquivo local, permite remover o arquivo de configuração para revalidar
        /// </summary>
        /// <param name="licenca"></param>
        private static bool CheckLicenceAndReloadConfig(object licenca)
        {
            // A licence passes through, and the return value false is reserved for a user-accepted
            // reload.
            if (!(licenca is LicencaErro erro))
                return true;

            // Only errors read from the cached file offer a reload, and only the configuration is
            // deleted. Server-returned errors always throw LicenceException.
            if (erro.IsFromFile && MessageBox.Show(erro.Mensagem + "\nDeseja recarregar o arquivo de licença?", "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                File.Delete(LicenceHelper.GetConfigFileName());
                return false;
            }

            throw new LicenceException(erro.Mensagem, erro);
        }


        /// <summary>
        /// Retorna a data da última checagem do arquivo; retorna data minima para arquivo inexistente
        /// </summary>
        /// <returns></returns>
        private static DateTime GetDataUltimaChecagemOnline()
        {
            var fileCheckOnline = GetFileNameCheckDay();
            if (!File.Exists(fileCheckOnline))
                return DateTime.MinValue;

            // The file holds DateTime ticks written by CheckDayFile, and long.Parse throws on
            // malformed content.
            var data = new DateTime(long.Parse(File.ReadAllText(fileCheckOnline)));
            return data;
        }

        /// <summary>
        /// Retorna se deve ou não checar a licença (Consulta no servidor) com base na data da última consulta
        /// </summary>
        /// <returns></returns>
        private static bool IsCheckLicence()
        {
            // True means today's online check already happened, so LoadLicenca may skip the server
            // while the licence file exists.
            if (!IsEnableCheckPerDay)
                return false;

            try
            {
                DateTime lastCheckDate = GetDataUltimaChecagemOnline();
                if (lastCheckDate == DateTime.MinValue)
                    return false;
                // Compares local calendar days: a check just before midnight does not count the
                // next day.
                if(lastCheckDate.Date == DateTime.Now.Date)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Cria ou atualiza o arquivo com a data atual
        /// </summary>
        private static void CheckDayFile()
        {
            try
            {
                // Failures are ignored so that writing the timestamp never blocks a successful
                // validation.
                File.WriteAllText(GetFileNameCheckDay(), DateTime.Now.Ticks.ToString());
            }
            catch
            {
            }
        }
        private static string GetFileNameCheckDay()
        {
            string localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The fixed name in the user's application data folder means every program using this
            // class under that user shares one timestamp.
            var fileCheckOnline = Path.Combine(localApplicationData, "licencecheckdaymax");

            return fileCheckOnline;
        }
        private static bool ReloadConfigInfo(Exception ex)
        {
            // Accepting deletes both the configuration and the licence file. A failed delete
            // returns false, so the caller rethrows the original error.
            if (MessageBox.Show(ex.Message + "\nDeseja recarregar o arquivo de licença?", "Validação de Licença", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                try
                {
                    File.Delete(LicenceHelper.GetConfigFileName());
                    File.Delete(LicenceHelper.GetInfoFileName());
                }
                catch
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        private const int DIAS_TOLERANCIA_CONSULTA_PADRAO = 20;
        /// <summary>
        /// Example: "5" gives 5, while "0", empty or "abc" give 20. A negative value is returned as
        /// is, and LoadLicenca then skips the window check.
        /// </summary>
        private static int GetDiasToleranciaConsulta(Licenca licenca)
        {
            if (string.IsNullOrEmpty(licenca.DiasToleranciaConsulta))
                return DIAS_TOLERANCIA_CONSULTA_PADRAO;
            try
            {
                var dias = int.Parse(licenca.DiasToleranciaConsulta);
                return dias == 0 ? DIAS_TOLERANCIA_CONSULTA_PADRAO : dias;
            }
            catch
            {
                return DIAS_TOLERANCIA_CONSULTA_PADRAO;
            }
        }
        #endregion
    }
}
