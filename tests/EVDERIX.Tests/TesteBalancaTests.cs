/*
 * Drives the configuration form end to end against one service process that the class fixture
 * shares across all tests, with pseudo-terminal pairs supplying the serial ports. Each test stores
 * or reads a device's serial settings through the service's REST endpoint and checks that the
 * form's fields and message boxes agree with it. The form runs on its own STA thread through
 * WithForm. Every call that can open a message box goes through Messages, so the box is closed and
 * its text returned instead of blocking. Each test uses its own device id, so configs stored in
 * the shared service don't mix.
 */
using EVDERIX.Tests.Support;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using TesteBalanca;
using TesteBalanca.RemoteDevice;
using Xunit;

namespace EVDERIX.Tests
{
    /// <summary>
    /// The WinForms client against the running service holding 008 Jornal Indoor (its port the driver end of a pty
    /// pair). Every message box the form opens is closed by a timer on the form's thread, its text kept.
    /// </summary>
    public class TesteBalancaTests : IClassFixture<TesteBalancaTests.Running>
    {
        /// <summary>
        /// The same id is the first segment of every REST path and is passed to the form's
        /// constructor, so the form reads the configs that the REST calls store.
        /// </summary>
        private const string Id = "{E37169B9-E08E-4849-95AC-FAB7EA44D4F5}";
        private readonly Service service;

        public class Running : IDisposable
        {
            /// <summary>
            /// xUnit creates this once for the class and disposes it after the last test, so
            /// configs stored by one test stay in the service for the next.
            /// </summary>
            public readonly Service Service = new Service(new[] { "Lorrara.EVDERIX.JornalIndoor.dll" });
            public void Dispose() { Service.Dispose(); }
        }

        public TesteBalancaTests(Running running) { service = running.Service; }

        /// <summary>Stores a device's config in the service, through its REST endpoint.</summary>
        private void Config(string device, string port, string baud, string stopbits, string parity, string handshake, string dtr, string rts)
        {
            // Only the port name is escaped, since the other values are digits or True/False.
            // databits and idleTime are fixed at 8 and 30, which is why the tests' expected field
            // arrays hold "8" and "30".
            Assert.Contains("<result name=\"status\">OK</result>", Rest("SET_CONFIG", "device_id=" + device + "&portName=" + Uri.EscapeDataString(port) +
                "&baudrate=" + baud + "&databits=8&stopbits=" + stopbits + "&parity=" + parity + "&handshake=" + handshake +
                "&dtrEnable=" + dtr + "&rtsEnable=" + rts + "&idleTime=30"));
        }

        private string Rest(string action, string query)
        {
            // The braces in the id are escaped for the path. The reply is a tuple of HTTP status
            // and body.
            var reply = service.Http("GET", "/" + Uri.EscapeDataString(Id) + "/" + action + "?" + query);
            Assert.Equal(200, reply.Item1);
            return reply.Item2;
        }

        /// <summary>Runs the form's code and returns the texts of the message boxes it showed (each one closed).</summary>
        private static List<string> Messages(Action action)
        {
            var texts = new List<string>();
            // A WinForms timer ticks on the thread that created it, which is the form's thread.
            // Its ticks still run while a modal message box pumps messages, so it can close the
            // box and let action return.
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // The dialog is matched by runtime type name, and its non-public UIAMessage
                    // property is read through reflection. ToList copies the matches first because
                    // Close removes forms from OpenForms.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add((string)box.GetType().GetProperty("UIAMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                // Mono's HTTP client may post its completion to the WinForms context that the form or an earlier
                // message box installed, which this thread, blocked in the form's WCF call, never runs: it times out.
                SynchronizationContext.SetSynchronizationContext(null);
                // Boxes opened during action are collected in the order they appear, so one call
                // can return several texts.
                action();
            }
            return texts;
        }

        /// <summary>
        /// Makes the form for the device at the address and runs the body with it on a thread of its own, as the
        /// program's [STAThread] Main does; the form is disposed there.
        /// </summary>
        private static void WithForm(string endereco, string device, Action<SetConfigPainelIndoo> body)
        {
            Exception error = null;
            // The closure captures error, and after Join it is rethrown with its original stack,
            // so a failed assert inside body fails the test on the calling thread.
            var thread = new Thread(() =>
            {
                try
                {
                    // endereco is the SOAP address the form calls. It is set before body runs, so
                    // the load done by Show already uses it.
                    using (var form = new SetConfigPainelIndoo(Id) { endereco = endereco })
                    {
                        form.txtDeviceID.Text = device;
                        body(form);
                    }
                }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        private static T Control<T>(Form form, string name) where T : Control { return (T)form.Controls[name]; }

        private static string[] Fields(SetConfigPainelIndoo form)
        {
            // The order is port, baud, databits, idle time, then the stopbits, parity and
            // handshake combo indices, then DTR and RTS as "True"/"False". For example, Config
            // with stopbits "1", parity "2" and handshake "0" expects "1","2","0", so each
            // selected index equals the stored value.
            return new[] { form.txtPorta.Text, form.txtBaudrate.Text, form.txtDatabits.Text, form.txtIdleTime.Text }
                .Concat(new[] { "cbStopbits", "cbParidade", "cbHandshake" }.Select(n => Control<ComboBox>(form, n).SelectedIndex.ToString()))
                .Concat(new[] { "cbDtr", "cbRts" }.Select(n => Control<CheckBox>(form, n).Checked.ToString())).ToArray();
        }

        [Fact]
        public void LoadAndGetConfigFillTheFieldsFromTheService()
        {
            using (var pair = new SerialPair())
                WithForm(service.Soap, "1", form =>
                {
                    Config("1", pair.DriverPort, "9600", "1", "2", "0", "True", "False");
                    // Showing the form loads the device's config. An empty list means no error box
                    // was shown.
                    Assert.Empty(Messages(form.Show));
                    Assert.Equal(new[] { pair.DriverPort, "9600", "8", "30", "1", "2", "0", "True", "False" }, Fields(form));

                    // The stored config changes after the load, so the next check proves that
                    // btGetConfig rereads the service.
                    Config("1", pair.DriverPort, "19200", "2", "0", "1", "False", "True");
                    Assert.Empty(Messages(Control<Button>(form, "btGetConfig").PerformClick));
                    Assert.Equal(new[] { pair.DriverPort, "19200", "8", "30", "2", "0", "1", "False", "True" }, Fields(form));
                });
        }

        [Fact]
        public void SetConfigSendsTheFieldsAndShowsTheServiceReply()
        {
            using (var pair = new SerialPair())
                WithForm(service.Soap, "2", form =>
                {
                    Assert.Empty(Messages(form.Show));
                    form.txtPorta.Text = pair.DriverPort;
                    form.txtBaudrate.Text = "19200";
                    form.txtDatabits.Text = "7";
                    form.txtIdleTime.Text = "45";
                    Control<ComboBox>(form, "cbStopbits").SelectedIndex = 2;
                    Control<ComboBox>(form, "cbParidade").SelectedIndex = 1;
                    Control<ComboBox>(form, "cbHandshake").SelectedIndex = 1;
                    Control<CheckBox>(form, "cbDtr").Checked = true;
                    Control<CheckBox>(form, "cbRts").Checked = false;
                    var shown = Messages(Control<Button>(form, "btSetConfig").PerformClick);
                    Assert.Equal(1, shown.Count);
                    Assert.Contains("<success><content><result name=\"status\">OK</result></content></success>", shown[0]);

                    var held = Rest("GET_CONFIG", "device_id=2");
                    // The flat array is grouped by index / 2 into name/value pairs. Indices 0 and
                    // 1, for example, give portName with the driver port, and each pair must
                    // appear as a result element in the reply.
                    foreach (var kv in new[] { "portName", pair.DriverPort, "baudrate", "19200", "databits", "7", "stopbits", "2", "parity", "1",
                        "handshake", "1", "dtrEnable", "True", "rtsEnable", "False", "idleTime", "45" }.Select((v, i) => new { v, i }).GroupBy(x => x.i / 2))
                        Assert.Contains("<result name=\"" + kv.First().v + "\">" + kv.Last().v + "</result>", held);
                });
        }

        [Fact]
        public void UnreachableServiceShowsTheErrorInAMessageAndTheFormStaysUsable()
        {
            var nowhere = "http://127.0.0.1:" + Modules.FreePort() + "/EVDERIX/soap";
            string error = null;
            // Calling the same client type directly yields the exact error text the form is
            // expected to show, without writing it into the test.
            try { new RemoteProcessClient("BasicHttpBinding_IRemoteProcess", new EndpointAddress(nowhere)).execute(new DataRequest()); }
            catch (Exception e) { error = e.Message; }

            using (var pair = new SerialPair())
                WithForm(nowhere, "3", form =>
                {
                    Config("3", pair.DriverPort, "4800", "1", "0", "0", "False", "False");
                    var shown = Messages(form.Show).Concat(Messages(Control<Button>(form, "btSetConfig").PerformClick));
                    // Loading and setting each show one box with that error.
                    Assert.Equal(new[] { error, error }, shown);
                    // After the failed load the fields keep their defaults: COM1, empty text
                    // boxes, no combo selection (-1) and unchecked boxes.
                    Assert.Equal(new[] { "COM1", "", "", "", "-1", "-1", "-1", "False", "False" }, Fields(form));

                    // Pointing the same form at the running service shows it is still usable: a
                    // get fills the fields with device 3's stored 4800 config.
                    form.endereco = service.Soap;
                    Assert.Empty(Messages(Control<Button>(form, "btGetConfig").PerformClick));
                    Assert.Equal(new[] { pair.DriverPort, "4800", "8", "30", "1", "0", "0", "False", "False" }, Fields(form));
                });
        }
    }
}
