/*
 * Quartz job that keeps one Ambiente's executable running. The ProcessID it writes to the
 * JobDataMap at the end of each run is kept by [PersistJobDataAfterExecution] for the next run,
 * and [DisallowConcurrentExecution] keeps runs of the same job from overlapping. A run skips
 * everything while KeepFactory reports an update. It then recovers a pid from "execucao" if it has
 * none and returns early when that process is still alive. Otherwise it starts the executable if
 * the Ambiente is enabled and registers the process with KeepFactory and ProcessControl.
 */
using Common.Logging;
using SQLite;
using Lorrara.MKR.Kernel.Model;
using Lorrara.MKR.Kernel.Utils;
using Lorrara.MKR.Kernel.QuartzKepp;
using Quartz;
using Quartz.Util;
using CommonsUpdate.WSMucService;
using System;
using System.Collections.Generic;

namespace Lorrara.MKR.Kernel.QuartzKeep
{
    [PersistJobDataAfterExecution]
    [DisallowConcurrentExecution]
    public class AmbienteJob : IJob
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
            // Returning here leaves the data map untouched, so the previous ProcessID carries over
            // to the run after the update.
            if (KeepFactory.IsUpdate)
            {
                return;
            }



            JobDataMap dataMap = context.JobDetail.JobDataMap;
            SQLiteConnection conn = null;

            // A connection is opened here only when ProcessID is 0, so conn may still be null
            // afterwards. It is opened further down in that case.
            conn = CheckProcessExecution(conn);

            // barrando execução de dois processos na mesma execução.

            if (this.ProcessID > 0)
            {
                try
                {
                    // GetProcessById throws when no process has that id. The empty catch treats
                    // that as "not running" and falls through to start a new one.
                    System.Diagnostics.Process existProcess = System.Diagnostics.Process.GetProcessById(this.ProcessID);

                    if (existProcess != null && existProcess.HasExited == false)
                    {
                        dataMap.Put(PROCESS_ID, ProcessID);
                        return;
                    }
                }
                catch
                {
                    //não existe o processo com o ID.
                }
            }
            // fim.


            if (conn == null)
                conn = Tools.GetConnection();

            // A null result, from a deleted row, takes the else branch and clears ProcessID.
            Ambiente ambiente = (Ambiente)conn.Find<Ambiente>(x => x.Id == this.Id);

            //se não for ativo monitoramento não começa.
            if (ambiente != null && ambiente.Enabled)
            {
                try
                {
                    var args = Tools.GetArguments(ambiente);
                    var environments = Tools.GetEnvironments(ambiente);

                    var p = KeepFactory.StartProcess(ambiente.GetExecutabelPath(), args, ambiente.IsShutdown, ambiente.DiretorioPath, environments);
                    KeepFactory.AddProcess(p);
                    ProcessControl.Add(p, ambiente);



                    // If StartProcess throws, the catch leaves ProcessID at its old value. The
                    // next run then finds that pid dead and tries again.
                    ProcessID = p.Id;
                }
                catch (Exception e)
                {
                    Tools.Log("Falha ao iniciar processo ambiente: " + ambiente.Guid + "/" + ambiente.NmProcess + ":" + e.Message, e);
                }
            }
            else
                this.ProcessID = 0; //SE o ambiente estiver desabilitado não existe o processo.


            //salvar processo
            dataMap.Put(PROCESS_ID, ProcessID);
        }

        /// <summary>
        /// Runs only when no pid is known, for example on the first run or after the Ambiente was
        /// disabled. It adopts the recorded process only if ProcessUtil.Load finds that pid with a
        /// start time in the same second. A dead or reused pid sends the row to
        /// ProcessControl.Remove. Returns the connection, possibly still null.
        /// </summary>
        private SQLiteConnection CheckProcessExecution(SQLiteConnection connection)
        {
            if (this.ProcessID == 0) //recuperar execução de aplicação, caso o processo já tenha sido criado anteriormente.
            {
                if (connection == null)
                    connection = Tools.GetConnection();

                Execucao ex = (Execucao)connection.Find<Execucao>(x => x.AmbienteId == Id);

                if (ex != null)
                {
                    var process = ProcessUtil.Load(ex.ProcessId, ex.StartTime);
                    if (process != null && !process.HasExited)
                    {
                        this.ProcessID = ex.ProcessId;
                        KeepFactory.AddProcess(process);
                    }
                    else
                    {
                        ProcessControl.Remove(ex);
                    }
                }
            }
            return connection;
        }
    }
}
