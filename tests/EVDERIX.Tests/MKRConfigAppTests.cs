/*
 * Tests the MKR configuration screens by showing each form without a modal loop, setting its
 * controls, and checking what reaches the database or the saved MUC settings file. Each test gets
 * its own folder, and Tools.DataBase points at a new database in it before any form opens. Keys
 * are injected through Control's protected key handlers. Message boxes are caught by a WinForms
 * timer that records their text and closes them, so a click that would block on a box returns. The
 * MUC screen talks to a separate Muc.exe process started per test on a free port.
 */
using CommonsUpdate;
using EVDERIX.Tests.Support;
using Lorrara.MKR.ConfigApp;
using Lorrara.MKR.Kernel.Model;
using Lorrara.MKR.Kernel.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace EVDERIX.Tests
{
    /// <summary>
    /// The MKR screens (053), shown non-modally under Xvfb, each test on its own database and folder; a message box
    /// they open is read and closed by a timer.
    /// </summary>
    public class MKRConfigAppTests
    {
        /// <summary>
        /// Uses a fresh GUID per instance; xUnit builds a new instance for each test, so no two
        /// tests share a database or folder.
        /// </summary>
        private readonly string dir = Path.Combine(Modules.WorkDir, "mkrapp-" + Guid.NewGuid().ToString("N"));

        public MKRConfigAppTests()
        {
            Directory.CreateDirectory(dir);
            Tools.DataBase = Path.Combine(dir, "mkr.db");
        }

        /// <summary>
        /// Searches child controls recursively. Single throws if the name is missing or repeated,
        /// so a renamed control fails the test at once.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Invokes the protected OnKeyDown and then OnKeyUp by reflection, as a real key press
        /// would, so handlers bound to either event run.
        /// </summary>
        private static void Key(Form form, Keys key)
        {
            foreach (var e in new[] { "OnKeyDown", "OnKeyUp" })
                typeof(Control).GetMethod(e, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(key) });
        }

        /// <summary>Runs action; the texts of the message boxes it shows, each closed as soon as it is seen.</summary>
        private static List<string> MessageBoxes(Form owner, Action action)
        {
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 50 })
            {
                // Each tick runs on the UI thread, including while action is blocked inside a
                // message box's own loop. It skips the owner, matches boxes by the type name
                // MessageBoxForm, reads their private msgbox_text field, and collects the list
                // before closing so OpenForms is not changed while it is being enumerated.
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f != owner && f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        // Closing the box lets the blocked call inside action return.
                        box.Close();
                    }
                };
                timer.Start();
                // As in TesteBalancaTests: no WinForms context (the form's, or an earlier message box's) for Mono's HTTP client to wait on.
                System.Threading.SynchronizationContext.SetSynchronizationContext(null);
                action();
            }
            // An empty list means action showed no message box.
            return texts;
        }

        [Fact]
        public void ConfigShowsProxyAndConnectionsSavesWithoutBlankOrDuplicateRowsAndEscCloses()
        {
            // The connection opens the database set in the constructor.
            var db = Tools.GetConnection();
            Tools.SetConfig(new Configuracao { ProxyUrl = "proxy.local", ProxyPort = "3128", ProxyUser = "ana", ProxyPass = "s", ProxyDomain = "dom" });
            db.Insert(new Conexao { Descricao = "b", Url = "http://127.0.0.1:1/muc", Grupo = 2, Tempo = 10, Ativo = true });
            db.Insert(new Conexao { Descricao = "a", Url = "http://127.0.0.1:2/muc", Grupo = 1, Tempo = 5, Ativo = false });
            using (var form = new Config())
            {
                form.Show();
                Assert.Equal(new[] { "proxy.local", "3128", "ana", "s", "dom" },
                    new[] { "txtUrl", "txtPorta", "txtUsuario", "txtSenha", "txtDominio" }.Select(n => Find<TextBox>(form, n).Text));
                var grid = Find<DataGridView>(form, "dataGridView1");
                var table = (DataTable)grid.DataSource;
                // Rows come back ordered by description ("a" before "b"), not in insert order,
                // with each connection's fields joined by "|".
                Assert.Equal(new[] { "a|http://127.0.0.1:2/muc|1|5|False", "b|http://127.0.0.1:1/muc|2|10|True" },
                    table.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));

                Find<TextBox>(form, "txtUrl").Text = "novo.proxy";
                // The four rows test the save rules, judged by the final assertion. The blank " "
                // is dropped, and the second "a" is dropped as a repeated description. "c" is
                // dropped because it repeats b's URL with group 2. "d" is kept, with its null
                // group making it differ, and is saved as 0, 0 and False.
                table.Rows.Add(" ", "http://127.0.0.1:3/muc", 3, 1, true);
                table.Rows.Add("a", "http://127.0.0.1:4/muc", 4, 1, true);
                table.Rows.Add("c", "http://127.0.0.1:1/muc", 2, 1, true);
                table.Rows.Add("d", "http://127.0.0.1:1/muc", null, null, null);
                // F10 saves and closes the form with DialogResult.OK.
                Key(form, Keys.F10);
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.False(form.Visible);
            }
            Assert.Equal("novo.proxy", Tools.GetConfig().ProxyUrl);
            // Saving updates the single Configuracao row and does not add a second one.
            Assert.Single(db.Table<Configuracao>().ToList());
            Assert.Equal(new[] { "a|http://127.0.0.1:2/muc|1|5|False", "b|http://127.0.0.1:1/muc|2|10|True", "d|http://127.0.0.1:1/muc|0|0|False" },
                db.Table<Conexao>().OrderBy(c => c.Descricao).ToList().Select(c => string.Join("|", c.Descricao, c.Url, c.Grupo, c.Tempo, c.Ativo)));

            // Reopening shows that the grid reloads exactly the three saved rows, and that Escape
            // closes the form without OK.
            using (var form = new Config())
            {
                form.Show();
                Assert.Equal(3, ((DataTable)Find<DataGridView>(form, "dataGridView1").DataSource).Rows.Count);
                Key(form, Keys.Escape);
                Assert.False(form.Visible);
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
            }
        }

        [Fact]
        public void ArgumentsViewShowsTheCommandLineAndTheCdFormForAProgramOnPath()
        {
            // The indices are given out of order. The expected text shows the Environment entry
            // (index 0) first as NAME="value", then -porta 8080, then the quoted string, so the
            // view orders by Indice.
            var parameters = new List<Parametro> {
                new Parametro { Indice = 2, Valor = "texto livre", Tipo = Parametro.EnumTipoArgumento.String },
                new Parametro { Indice = 1, Chave = "-porta", Valor = "8080", Tipo = Parametro.EnumTipoArgumento.Inteiro },
                new Parametro { Indice = 0, Chave = "MKR_TESTE", Valor = "valor env", Tipo = Parametro.EnumTipoArgumento.Environment } };
            using (var form = new ArgumentsView("/opt/app/prog.sh", parameters))
                Assert.Equal("MKR_TESTE=\"valor env\" /opt/app/prog.sh -porta 8080 \"texto livre\"", Find<RichTextBox>(form, "memoEdit1").Text);

            // An empty file named mkrprog sits in a folder appended to PATH. For such a program
            // the view shows a cd into its folder followed by the bare name instead of the full
            // path.
            var bin = Path.Combine(dir, "bin");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "mkrprog"), "");
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", path + Path.PathSeparator + bin);
            try
            {
                using (var form = new ArgumentsView(Path.Combine(bin, "mkrprog"), parameters.Take(1).ToList()))
                    Assert.Equal(" cd " + bin + "/ \n mkrprog \"texto livre\"", Find<RichTextBox>(form, "memoEdit1").Text);
            }
            finally
            {
                // Restores PATH even on failure, because the variable is process-wide.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void ConfiguracaoMucListsTheProductsEnvironmentsAndSavesOnlyOneOfThem()
        {
            var repo = Path.Combine(dir, "muc");
            // Folders are laid out as group/product/environment/version. Only loja and matriz are
            // in group 7 under MKR, and they are the only two the combo is expected to list.
            foreach (var env in new[] { "7/MKR/loja/1.0.0", "7/MKR/matriz/2.1.0", "7/Outro/fora/1.0.0", "8/MKR/outrogrupo/1.0.0" })
                Directory.CreateDirectory(Path.Combine(repo, env));
            using (var server = new MucProcess(repo))
            {
                // A static folder that decides where muc.xml is written; it is set before saving
                // so the file lands in this test's folder.
                ServiceHelper.currentDirectory = dir;
                // An empty environment is saved first. Its file content is kept so the test can
                // show that a refused save leaves it unchanged.
                ServiceHelper.SaveConfigAmbienteMUC(new ConfigAmbienteMUC { URL = server.Url, Grupo = 7, Ambiente = "" });
                var saved = File.ReadAllText(Path.Combine(dir, "muc.xml"));
                using (var form = new ConfiguracaoMUC())
                {
                    form.Show();
                    Assert.Equal(server.Url, Find<TextBox>(form, "edServidor").Text);
                    var ambiente = Find<ComboBox>(form, "cbAmbiente");
                    // Loading must show no message box, which means the listing succeeded.
                    Assert.Empty(MessageBoxes(form, Find<Button>(form, "simpleButton1").PerformClick));
                    Assert.Equal(new[] { "loja", "matriz" }, ambiente.Items.Cast<string>().OrderBy(x => x));

                    // "fora" exists on the server but under another product. Saving it is refused
                    // with a box, the file is untouched and the form stays open.
                    ambiente.Text = "fora";
                    Assert.Equal(new[] { "Ambiente informado não foi encontrado no MUC. Por favor verifique!" },
                        MessageBoxes(form, Find<Button>(form, "btnSalvar").PerformClick));
                    Assert.Equal(saved, File.ReadAllText(Path.Combine(dir, "muc.xml")));
                    Assert.True(form.Visible);

                    ambiente.Text = "matriz";
                    Assert.Empty(MessageBoxes(form, Find<Button>(form, "btnSalvar").PerformClick));
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    Assert.False(form.Visible);
                }
                var config = ServiceHelper.GetConfigAmbienteMUC();
                // Grupo comes back as the decimal 7m, so the expected array uses a decimal literal
                // for object equality to hold.
                Assert.Equal(new object[] { server.Url, 7m, "matriz" }, new object[] { config.URL, config.Grupo, config.Ambiente });
            }
        }

        /// <summary>The MUC stand-in as its own process (`mono out/stubs/Muc.exe folder port`), as the program meets it.</summary>
        private sealed class MucProcess : IDisposable
        {
            /// <summary>
            /// Base URL of the server process, built from the free port and the /muc path.
            /// </summary>
            public readonly string Url;
            private readonly System.Diagnostics.Process process;

            public MucProcess(string repo)
            {
                var port = Modules.FreePort();
                Url = "http://127.0.0.1:" + port + "/muc";
                process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono",
                    "\"" + Path.Combine(Modules.Root, "out", "stubs", "Muc.exe") + "\" \"" + repo + "\" " + port)
                { UseShellExecute = false, RedirectStandardOutput = true });
                string line;
                // Reads stdout until the process prints its ready line, or until the output ends,
                // so a test uses Url only after the process has announced itself.
                while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("MUC stand-in")) { }
            }

            public void Dispose()
            {
                // Kills the process and waits up to 2 s. Errors, such as the process having
                // already exited, are swallowed so Dispose does not throw.
                try { process.Kill(); process.WaitForExit(2000); } catch { }
            }
        }
}
}
