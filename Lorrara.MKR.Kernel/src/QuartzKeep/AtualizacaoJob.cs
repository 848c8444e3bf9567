/*
 * Quartz job that checks one Ambiente for an update and applies it. It loads the Ambiente and the
 * Conexao whose Descricao equals its Muc, then asks UtilUpdate for an AbstractUpdate. It stops if
 * there is none, if the Ambiente is disabled, or if IsUpdate reports nothing new. Otherwise it
 * prepares the update, marks an update in KeepFactory, pauses the Ambiente's execution job, and
 * runs Update. For an UpdateMUC it reports success or failure, with the accumulated log, through
 * UtilMkr.SetStatusAmbiente.
 */
using CommonsUpdate;
using CommonsUpdate.WSMucService;
using Common.Logging;
using SQLite;
using Lorrara.MKR.Kernel.Model;
using Lorrara.MKR.Kernel.Update;
using Lorrara.MKR.Kernel.Utils;
using Quartz;
using Quartz.Util;
using System;

namespace Lorrara.MKR.Kernel.QuartzKeep
{
    [PersistJobDataAfterExecution]
    [DisallowConcurrentExecution]
    public class AtualizacaoJob : IJob
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AmbienteJob));

        public const String ID = "Id";
        public const String PROCESS_ID = "ProcessID";
        public const String DATA = "Data";

        public Int32 Id { get; set; }
        public Int64 Data { get; set; }
        public Int32 ProcessID { get; set; }


        public async System.Threading.Tasks.Task Execute(IJobExecutionContext context)
        {

            CommonsUpdate.Util.LogConsole("executando job de atualização: " + this.Id, null);

            SQLiteConnection conn = Tools.GetConnection();

            // The next line reads ambiente.Muc outside any try block, so a missing Ambiente row
            // ends Execute with an exception.
            Ambiente ambiente = (Ambiente)conn.Find<Ambiente>(x => x.Id == Id);

            // configuração utiliza na atualização do repositório das PMC.
            Conexao conexaoMuc = (Conexao)conn.Find<Conexao>(x => x.Descricao == ambiente.Muc);

            CommonsUpdate.Util.LogConsole("preparando ambiente para verificar atualização: " + ambiente.NmProcess, null);

            // This check runs before the Enabled check, so a disabled Ambiente without an updater
            // logs the load message rather than the disabled one.
            AbstractUpdate au = UtilUpdate.LoadProcessUpdate(ambiente, conexaoMuc);
            if (au == null)
            {
                CommonsUpdate.Util.LogConsole("jobUpdate: não foi possível carregar processo atualização: " + ambiente.NmProcess, null);
                return;
            }

            // Verifica se processo esta desativado no MUC.
            if (!ambiente.Enabled)
            {
                CommonsUpdate.Util.LogConsole("jobUpdate: Ambiente Desativado no Muc.: " + ambiente.NmProcess, null);
                return;
            }

            // verifica se existe alguma atualização na aplicação
            if (!au.IsUpdate())
            {
                CommonsUpdate.Util.LogConsole("jobUpdate: ambiente ignorado atualização: " + ambiente.NmProcess, null);
                return;
            }

            try
            {
                Tools.Log("incluído para atualização: " + au.ambiente.NmProcess, null);

                au.Logging.AppendLine("preparando..");
                // A failed Prepare throws into the outer catch before AddUpdate, so no
                // RemoveUpdate is needed. The status is reported as falha.
                if (!au.Prepare())
                {
                    throw new Exception("não foi possível preparar atualização: " + au.ambiente.NmProcess);
                }

                try
                {
                    // adiciona uma atualização no manager que já esta executando
                    KeepFactory.AddUpdate();

                    // procura os apps que estão vinculados.
                    foreach (Execucao ex in conn.Table<Execucao>().Where(x => x.AmbienteId == ambiente.Id))
                    {
                        if (au is UpdateMUC)
                            ((UpdateMUC)au).log.AppendLine("parando ambiente " + ambiente.NmProcess + "/" + ambiente.Guid);
                        KeepFactory.Pause(new JobKey(ambiente.Guid, "execucao"));
                    }

                    Tools.Log("atualizando: " + au.ambiente.NmProcess, null);

                    au.Logging.AppendLine("iniciando atualização local");
                    if (!au.Update())
                    {
                        throw new Exception("Não foi possível atualizar o ambiente " + ambiente.NmProcess);
                    }

                    au.Logging.AppendLine("Ambiente atualizado com sucesso");


                    //  atualiza o status no site.
                    if (au is UpdateMUC)
                    {
                        // This call sits inside the try, so if reporting success throws, the outer
                        // catch logs it and reports falha instead.
                        UtilMkr.SetStatusAmbiente(
                             conn.Get<Conexao>(x => x.Descricao == ambiente.Muc),
                             ((UpdateMUC)au).AmbienteMuc,
                             ((UpdateMUC)au).Produto,
                             statusAplicacao.atualizado,
                             au.Logging);
                    }
                }
                finally
                {
                    KeepFactory.RemoveUpdate();
                }
            }
            catch (Exception e)
            {
                Tools.Log("falha ao atualizar ambiente: " + e.Message, e);
                // The inner try keeps a failure while reporting status from escaping Execute; it
                // is only logged.
                try
                {
                    // Walks the InnerException chain, appending the message and stack trace of
                    // each. A wrapper with one cause adds four lines.
                    for (Exception exp = e; exp != null; exp = exp.InnerException)
                    {
                        au.Logging.AppendLine(exp.Message);
                        au.Logging.AppendLine(exp.StackTrace);
                    }

                    if (au is UpdateMUC)
                    {
                        UtilMkr.SetStatusAmbiente(
                            conn.Get<Conexao>(x => x.Descricao == ambiente.Muc),
                            ((UpdateMUC)au).AmbienteMuc,
                            ((UpdateMUC)au).Produto,
                            statusAplicacao.falha,
                            au.Logging);
                    }
                }
                catch (Exception ex)
                {
                    Tools.Log("falha ao atualizar status ambiente MUC: " + ex.Message, ex);
                }
            }
        }
    }
}
