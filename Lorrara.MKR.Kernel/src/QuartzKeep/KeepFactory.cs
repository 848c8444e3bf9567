using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonsUpdate;
using Lorrara.MKR.Kernel.Model;
using Lorrara.MKR.Kernel.QuartzKepp;
using Lorrara.MKR.Kernel.Utils;
using Quartz;
using Quartz.Impl;

namespace Lorrara.MKR.Kernel.QuartzKeep
{
    /// <summary>
    /// The scheduler: per environment an AmbienteJob (Guid, "execucao") every Tarefa.Intervalo and, when it is to be
    /// updated, an AtualizacaoJob (Guid, "atualizacao") every Tempo minutes of its MUC connection (30 without one);
    /// per active MUC connection the product list is fetched into the cache at start and every Tempo minutes.
    /// </summary>
    public class KeepFactory
    {
        public static IScheduler Scheduler { get; private set; }

        private static int updates;
        private static readonly Dictionary<int, Process> processes = new Dictionary<int, Process>();
        private static readonly List<JobKey> paused = new List<JobKey>();

        /// <summary>True while an update runs: no program is started then.</summary>
        public static bool IsUpdate { get { return updates > 0; } }

        public static void Start()
        {
            Scheduler = new StdSchedulerFactory().GetScheduler().Result;
            var conn = Tools.GetConnection();
            var conexoes = conn.Table<Conexao>().Where(c => c.Ativo).ToList();
            foreach (var c in conexoes)
            {
                var intervalo = TimeSpan.FromMinutes(Math.Max(c.Tempo, 1));
                AtualizarProdutos(c.Descricao);
                Schedule<ProdutosJob>(new JobKey(c.Descricao, "produtos"), new JobDataMap { { "Descricao", c.Descricao } }, intervalo, DateTimeOffset.Now + intervalo);
            }
            foreach (var a in conn.Table<Ambiente>().ToList())
            {
                Schedule<AmbienteJob>(new JobKey(a.Guid, "execucao"), new JobDataMap { { AmbienteJob.ID, a.Id } }, a.GetTarefa(conn).Intervalo, DateTimeOffset.Now);
                var conexao = conexoes.FirstOrDefault(c => c.Descricao == a.Muc && c.Tempo > 0);
                if (a.Atualizar)
                    Schedule<AtualizacaoJob>(new JobKey(a.Guid, "atualizacao"), new JobDataMap { { AtualizacaoJob.ID, a.Id } },
                        TimeSpan.FromMinutes(conexao != null ? conexao.Tempo : 30), DateTimeOffset.Now);
            }
            Scheduler.Start().Wait();
        }

        public static void Stop()
        {
            Scheduler.Shutdown(true).Wait();
        }

        private static void Schedule<T>(JobKey key, JobDataMap data, TimeSpan intervalo, DateTimeOffset inicio) where T : IJob
        {
            Scheduler.ScheduleJob(JobBuilder.Create<T>().WithIdentity(key).UsingJobData(data).Build(),
                TriggerBuilder.Create().StartAt(inicio).WithSimpleSchedule(s => s.WithInterval(intervalo).RepeatForever()).Build()).Wait();
        }

        /// <summary>Fetches the product list of a MUC connection into its cache.</summary>
        public static void AtualizarProdutos(string descricao)
        {
            try
            {
                var c = Tools.GetConnection().Find<Conexao>(descricao);
                ProdutoHelper.SaveCache(ServiceHelper.GetProdutos(ServiceHelper.GetUserName(), c.Grupo, c.Url), c.Descricao);
                UtilMkr.IsFirstExecutionGetProdutos = false;
            }
            catch (Exception e)
            {
                Tools.Log("falha ao obter produtos do MUC " + descricao + ": " + e.Message, e);
            }
        }

        public static Process StartProcess(string file, string arguments, bool isShutdown, string directory, Dictionary<string, string> environments)
        {
            return ProcessUtil.Start(file, arguments, isShutdown, directory, (s, e) => { lock (processes) processes.Remove(((Process)s).Id); }, environments);
        }

        public static void AddProcess(Process p)
        {
            lock (processes)
                processes[p.Id] = p;
        }

        public static void AddUpdate()
        {
            Interlocked.Increment(ref updates);
        }

        /// <summary>Ends an update; after the last one the paused jobs are resumed and run at once (their programs start again).</summary>
        public static void RemoveUpdate()
        {
            if (Interlocked.Decrement(ref updates) > 0)
                return;
            lock (paused)
            {
                foreach (var key in paused)
                {
                    Scheduler.ResumeJob(key).Wait();
                    Scheduler.TriggerJob(key).Wait();
                }
                paused.Clear();
            }
        }

        /// <summary>
        /// Pauses an environment's job and stops its program: one started with stdin redirected (IsShutdown) is asked
        /// to end by closing stdin and gets 5 s; any other, or one still running, is killed.
        /// </summary>
        public static void Pause(JobKey key)
        {
            Scheduler.PauseJob(key).Wait();
            lock (paused)
                if (!paused.Contains(key))
                    paused.Add(key);
            var detail = Scheduler.GetJobDetail(key).Result;
            Process p = null;
            lock (processes)
                if (detail != null && detail.JobDataMap.ContainsKey(AmbienteJob.PROCESS_ID))
                    processes.TryGetValue(detail.JobDataMap.GetInt(AmbienteJob.PROCESS_ID), out p);
            if (p == null || p.HasExited)
                return;
            if (p.StartInfo.RedirectStandardInput)
                p.StandardInput.Close();
            if (!p.StartInfo.RedirectStandardInput || !p.WaitForExit(5000))
                p.Kill();
            p.WaitForExit(5000);
        }
    }

    /// <summary>Refreshes the product cache of the MUC connection named by "Descricao".</summary>
    [DisallowConcurrentExecution]
    public class ProdutosJob : IJob
    {
        public string Descricao { get; set; }

        public Task Execute(IJobExecutionContext context)
        {
            KeepFactory.AtualizarProdutos(Descricao);
            return Task.CompletedTask;
        }
    }
}
