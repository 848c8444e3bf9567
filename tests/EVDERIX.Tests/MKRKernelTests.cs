/*
 * Runs the MKR kernel through KeepFactory's scheduler against real processes: the programs are
 * shell scripts written by Script and made executable. Each test inserts Ambiente rows, each
 * paired with a Tarefa holding its interval, into a fresh database. It then starts KeepFactory and
 * polls log files, pids or server records until the expected effect appears. Dispose stops the
 * static scheduler so the next test starts it anew. Update tests serve files from Python's
 * http.server or a MucServer, and force another check by triggering the job keyed (Guid,
 * "atualizacao").
 */
using CommonsUpdate;
using EVDERIX.Tests.Support;
using Lorrara.MKR.Kernel.Model;
using Lorrara.MKR.Kernel.QuartzKeep;
using Lorrara.MKR.Kernel.Update;
using Lorrara.MKR.Kernel.Utils;
using Muc;
using Quartz;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace EVDERIX.Tests
{
    /// <summary>
    /// The MKR kernel (054) through KeepFactory's scheduler, each test on its own database: programs are shell
    /// scripts, the HTTP repository is Python's http.server, the MUC is the stand-in of stubs/Muc.
    /// </summary>
    public class MKRKernelTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance, so each test has its own database and folder.
        /// </summary>
        private readonly string dir = Path.Combine(Modules.WorkDir, "mkr-" + Guid.NewGuid().ToString("N"));

        public MKRKernelTests()
        {
            Directory.CreateDirectory(dir);
            Tools.DataBase = Path.Combine(dir, "mkr.db");
        }

        public void Dispose()
        {
            // Stops the static scheduler after every test, failed ones included, so no jobs carry
            // over.
            KeepFactory.Stop();
        }

        private static string Script(string path, string body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Prepends a sh shebang and then runs chmod +x, so the kernel can start the file
            // directly.
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        /// <summary>
        /// The Ambiente is inserted first, and the Tarefa takes a.Id read after that insert, so the
        /// order of the two inserts matters. The interval is given in seconds, e.g. the default 1
        /// gives a one-second check.
        /// </summary>
        private static Ambiente Add(Ambiente a, double intervalo = 1)
        {
            a.Guid = Guid.NewGuid().ToString();
            Tools.GetConnection().Insert(a);
            Tools.GetConnection().Insert(new Tarefa { AmbienteId = a.Id, Intervalo = TimeSpan.FromSeconds(intervalo) });
            return a;
        }

        private static void WaitFor(Func<bool> condition, string what)
        {
            // Waits up to 30 s, then asserts the condition once more so that a timeout fails with
            // the given description.
            Modules.Until(condition, 30000);
            Assert.True(condition(), "timed out waiting for " + what);
        }

        private static void Run(JobKey job)
        {
            // Fires the job now instead of waiting for its interval; Wait blocks until the
            // scheduler has taken the trigger.
            KeepFactory.Scheduler.TriggerJob(job).Wait();
        }

        [Fact]
        public void EnabledProgramRunsWithArgumentsAndEnvironmentAndIsRestartedDisabledIsNot()
        {
            // The script logs its pid, each argument and MKR_TESTE, separated by "|", then ends
            // after 0.5 s, so the kernel must keep starting it. A log line looks like
            // "1234|-porta|8080|texto livre|valor env|".
            var on = Add(new Ambiente { NmProcess = "on", Enabled = true, ExecutablePath = Script(Path.Combine(dir, "on", "prog.sh"),
                "printf '%s|' $$ \"$@\" \"$MKR_TESTE\" >> out.log; echo >> out.log; sleep 0.5"), DiretorioPath = Path.Combine(dir, "on") });
            on.SalvarArgumentos(Tools.GetConnection(), new List<Parametro> {
                new Parametro { Chave = "-porta", Valor = "8080", Tipo = Parametro.EnumTipoArgumento.Inteiro },
                new Parametro { Chave = "MKR_TESTE", Valor = "valor env", Tipo = Parametro.EnumTipoArgumento.Environment },
                new Parametro { Valor = "texto livre", Tipo = Parametro.EnumTipoArgumento.String } });
            Add(new Ambiente { NmProcess = "off", Enabled = false, ExecutablePath = Script(Path.Combine(dir, "off", "prog.sh"), "echo x >> out.log"), DiretorioPath = Path.Combine(dir, "off") });

            KeepFactory.Start();
            var log = Path.Combine(dir, "on", "out.log");
            WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Length >= 3, "three runs");
            var runs = File.ReadAllLines(log).Take(3).Select(l => l.Split('|')).ToList();
            // Skip(1) drops the pid, and the final empty field comes from the trailing "|". The
            // Environment parameter reaches the script only as MKR_TESTE, not as an argument.
            Assert.All(runs, r => Assert.Equal(new[] { "-porta", "8080", "texto livre", "valor env", "" }, r.Skip(1)));
            // Three distinct pids prove three separate starts rather than one long run.
            Assert.Equal(3, runs.Select(r => r[0]).Distinct().Count());
            Assert.False(File.Exists(Path.Combine(dir, "off", "out.log")));
            // The Execucao row found by the environment's Id records the pid of one of the logged
            // runs.
            var execucao = Tools.GetConnection().Find<Execucao>(on.Id);
            Assert.Contains(execucao.ProcessId.ToString(), File.ReadAllLines(log).Select(l => l.Split('|')[0]));
        }

        private static string[] Pids(string log)
        {
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        private static bool Alive(string pid)
        {
            // GetProcessById throws ArgumentException when no process has that id, which counts
            // here as not alive.
            try { return !Process.GetProcessById(int.Parse(pid)).HasExited; } catch (ArgumentException) { return false; }
        }

        private static void Kill(string log)
        {
            foreach (var pid in Pids(log).Where(Alive))
                Process.GetProcessById(int.Parse(pid)).Kill();
        }

        [Fact]
        public void RunningProgramIsAdoptedAfterARestartAndStartedAgainWhenItDies()
        {
            var log = Path.Combine(dir, "pids.log");
            // exec replaces the shell with sleep, so the logged pid stays the running process for
            // 30 s.
            Add(new Ambiente { NmProcess = "longo", Enabled = true, ExecutablePath = Script(Path.Combine(dir, "longo", "prog.sh"), "echo $$ >> " + log + "; exec sleep 30") });
            try
            {
                KeepFactory.Start();
                WaitFor(() => Pids(log).Length == 1, "the start");
                // After a stop and restart the kernel must adopt the running process: after 2.5 s
                // the log still holds one pid, and that process is alive.
                KeepFactory.Stop();
                KeepFactory.Start();
                Thread.Sleep(2500);
                Assert.Single(Pids(log));
                Assert.True(Alive(Pids(log)[0]));

                // Killing the program makes the kernel start a second instance, seen as a second
                // pid.
                Kill(log);
                WaitFor(() => Pids(log).Length == 2, "the restart");
                Assert.True(Alive(Pids(log)[1]));
            }
            finally
            {
                // Kills any logged pid still alive, so no sleep outlives the test.
                Kill(log);
            }
        }

        [Fact]
        public void NewerVersionFromHttpRepositoryIsInstalledOnceAndRecorded()
        {
            // The repository path is executable name/IdEmpresa/NmProcess. versao.ini gives version
            // 1.2.0 and an [ARQUIVOS] list where "*" keeps the file name and any other value
            // renames the file, as in modulo.txt becoming modulo_local.txt below.
            var repo = Path.Combine(dir, "repo", "prog.sh", "42", "app");
            Directory.CreateDirectory(repo);
            File.WriteAllText(Path.Combine(repo, "versao.ini"), "[INFO]\nversion=1.2.0\n[ARQUIVOS]\ndados.txt=*\nmodulo.txt=modulo_local.txt\n");
            File.WriteAllText(Path.Combine(repo, "dados.txt"), "dados 1.2");
            File.WriteAllText(Path.Combine(repo, "modulo.txt"), "modulo 1.2");
            var port = Modules.FreePort();
            var requests = new List<string>();
            var server = new Process { StartInfo = new ProcessStartInfo("python3", "-u -m http.server " + port + " --bind 127.0.0.1 --directory " + Path.Combine(dir, "repo"))
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true } };
            // http.server logs each request on stderr. The quoted request line "GET /path
            // HTTP/1.x" is split to keep only the path.
            server.ErrorDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("GET")) lock (requests) requests.Add(e.Data.Split('"')[1].Split(' ')[1]); };
            server.Start();
            server.BeginErrorReadLine();
            try
            {
                // Retries a TCP connect until the server accepts connections.
                WaitFor(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch { return false; } }, "http.server");
                UtilUpdate.URL_REPOSITORIO = "http://127.0.0.1:" + port + "/";
                var install = Path.Combine(dir, "inst");
                // The 60 s interval means only the first start and the manual trigger below check
                // for updates.
                var a = Add(new Ambiente { NmProcess = "app", IdEmpresa = "42", Enabled = true, Atualizar = true, ExecutablePath = Script(Path.Combine(install, "prog.sh"), "sleep 0.2") }, 60);
                // The local versao.ini is written by the update, and its appearance marks the
                // install as done.
                var versao = Path.Combine(UtilUpdate.GetPathLocal(a, false), "versao.ini");

                KeepFactory.Start();
                WaitFor(() => File.Exists(versao), "the update");
                Assert.Equal("dados 1.2", File.ReadAllText(Path.Combine(install, "dados.txt")));
                Assert.Equal("modulo 1.2", File.ReadAllText(Path.Combine(install, "modulo_local.txt")));
                // The local file stores the version under section "versao", key "versao", not
                // under the repository's [INFO] layout.
                Assert.Equal("1.2.0", new IniFile(versao).IniReadValue("versao", "versao"));
                lock (requests)
                    Assert.Equal(new[] { "/prog.sh/42/app/versao.ini", "/prog.sh/42/app/dados.txt", "/prog.sh/42/app/modulo.txt" }, requests);

                // A local file is changed and a check is forced. Only versao.ini is fetched again
                // (4 requests in all) and the file stays "local", so an unchanged version installs
                // nothing.
                File.WriteAllText(Path.Combine(install, "dados.txt"), "local");
                Run(new JobKey(a.Guid, "atualizacao"));
                WaitFor(() => { lock (requests) return requests.Count == 4; }, "the second check");
                // Waits one more second so that any file requests arriving after versao.ini would
                // be caught.
                Thread.Sleep(1000);
                lock (requests)
                    Assert.Equal(new[] { "/prog.sh/42/app/versao.ini" }, requests.Skip(3));
                Assert.Equal("local", File.ReadAllText(Path.Combine(install, "dados.txt")));
            }
            finally
            {
                server.Kill();
            }
        }

        [Fact]
        public void NewerMucProductReplacesFilesWithBackupAndReportsUpdatedOrFailed()
        {
            // A random suffix keeps the install folder unique, since it lies under
            // LocalApplicationData outside the test folder.
            var muc = "muc" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The MUC repository is laid out as group 7/product Balanca/environment prod/version.
            var repo = Path.Combine(dir, "muc", "7", "Balanca", "prod");
            Directory.CreateDirectory(Path.Combine(repo, "2.0.0"));
            File.WriteAllText(Path.Combine(repo, "2.0.0", "app.txt"), "v2");
            File.WriteAllText(Path.Combine(repo, "2.0.0", "sub"), "sub v2");
            var install = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "mkr", "prod_" + muc);
            var pids = Path.Combine(dir, "pids.log");
            Script(Path.Combine(install, "prog.sh"), "echo $$ >> " + pids + "; exec sleep 30");
            File.WriteAllText(Path.Combine(install, "app.txt"), "v1");
            using (var server = new MucServer(Modules.FreePort(), Path.Combine(dir, "muc")))
                try
                {
                    // An active Conexao whose Descricao equals the Ambiente's Muc links the
                    // product to this server in group 7.
                    Tools.GetConnection().Insert(new Conexao { Descricao = muc, Ativo = true, Url = server.Url, Grupo = 7, Tempo = 60 });
                    // ExecutablePath uses %APPDATA%, and the assertions read the files back from
                    // the LocalApplicationData install folder.
                    var a = Add(new Ambiente { NmProcess = "prod_" + muc, Muc = muc, Enabled = true, Atualizar = true, ExecutablePath = "%APPDATA%/mkr/prod_" + muc + "/prog.sh" }, 60);
                    var versao = Path.Combine(UtilUpdate.PATH_DOWNLOAD, "prod_" + muc, "versao.ini");

                    KeepFactory.Start();
                    WaitFor(() => server.Reports.Count == 1, "the status report");
                    // Report fields are user, group, product, environment, version and state, with
                    // a log text in field 6.
                    Assert.Equal(new[] { ServiceHelper.GetUserName(), "7", "Balanca", "prod", "2.0.0", "atualizado" }, server.Reports[0].Take(6));
                    Assert.Contains("iniciar backup da base local", server.Reports[0][6]);
                    Assert.Equal("v2", File.ReadAllText(Path.Combine(install, "app.txt")));
                    Assert.Equal("sub v2", File.ReadAllText(Path.Combine(install, "sub")));
                    Assert.Equal("2.0.0", new IniFile(versao).IniReadValue("versao", "versao"));

                    // 3.0.0 has a folder where the install has a file: the copy fails half way and the backup is put back.
                    // The running program is stopped for the update and started again after it.
                    WaitFor(() => Pids(pids).Length > 0 && Alive(Pids(pids).Last()), "the program");
                    var before = Pids(pids).Last();
                    Directory.CreateDirectory(Path.Combine(repo, "3.0.0", "sub"));
                    File.WriteAllText(Path.Combine(repo, "3.0.0", "app.txt"), "v3");
                    File.WriteAllText(Path.Combine(repo, "3.0.0", "sub", "conf.txt"), "conf v3");
                    KeepFactory.AtualizarProdutos(muc);
                    Run(new JobKey(a.Guid, "atualizacao"));
                    WaitFor(() => server.Reports.Count == 2, "the second status report");
                    Assert.Equal(new[] { "3.0.0", "falha" }, server.Reports[1].Skip(4).Take(2));
                    Assert.Contains("Voltando backup", server.Reports[1][6]);
                    Assert.Equal("v2", File.ReadAllText(Path.Combine(install, "app.txt")));
                    Assert.Equal("sub v2", File.ReadAllText(Path.Combine(install, "sub")));
                    Assert.Equal("2.0.0", new IniFile(versao).IniReadValue("versao", "versao"));
                    Assert.False(Alive(before));
                    WaitFor(() => Pids(pids).Last() != before && Alive(Pids(pids).Last()), "the restart after the update");
                }
                finally
                {
                    // Both the processes and the install folder outside the test folder are
                    // cleaned up even on failure.
                    Kill(pids);
                    Directory.Delete(install, true);
                }
        }
    }
}
