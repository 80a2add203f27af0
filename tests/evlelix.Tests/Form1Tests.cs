using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ralmerix;
using Xunit;

namespace evlelix.Tests
{
    /// <summary>
    /// Each test starts evlelix as a user does: Program.Main on its own STA thread, the port InputBox answered
    /// from here, then Form1 driven through its controls and handlers. The JSON-RPC stand-in runs as a process
    /// (FusionServer.exe PORT) on a free port; a port where nothing listens is a dead server.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own port.
        /// </summary>
        readonly int port = FreePort();
        Process server;
        Thread ui;
        Form1 form;

        /// <summary>
        /// Port 0 lets the OS pick an unused port. The listener stops at once so that the server
        /// can take the port, or nothing does for a dead server.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        /// <summary>
        /// Polls every 50 ms until done() holds, and throws TimeoutException after ms (15 s by
        /// default). InvalidOperationException counts as not done yet: enumerating OpenForms while
        /// the UI thread changes it, or invoking a form without a handle, throws it.
        /// </summary>
        static void Until(Func<bool> done, int ms = 15000)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                try { if (done()) return; } catch (InvalidOperationException) { }
                if (sw.ElapsedMilliseconds > ms) throw new TimeoutException();
                Thread.Sleep(50);
            }
        }

        void StartServer()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FusionServer.exe");
            server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {port}") { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading the redirected output keeps the server from blocking once its pipe buffer
            // fills.
            server.BeginOutputReadLine();
            Until(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } });
        }

        void StopServer()
        {
            server.Kill();
            // Waiting for the exit frees the port, so StartServer can bind the same port again.
            server.WaitForExit(5000);
            server = null;
        }

        static List<Form> Forms() => Application.OpenForms.Cast<Form>().ToList();

        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        /// <summary>Program.Main, with the port InputBox answered by <paramref name="answer"/>.</summary>
        void Start(string answer)
        {
            // Background, so a UI thread that never ends cannot keep the test process alive.
            // Windows Forms expects the STA apartment set below.
            ui = new Thread(() => typeof(Form1).Assembly.EntryPoint.Invoke(null, null)) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Form box = null;
            Until(() => (box = Forms().FirstOrDefault(f => f.Text == "Mivanex Fusion" && f.Visible)) != null);
            // The box is filled and clicked on its own thread, as its controls require.
            box.Invoke((Action)(() =>
            {
                All(box).OfType<TextBox>().First().Text = answer;
                All(box).OfType<Button>().First(b => b.Text == "OK").PerformClick();
            }));
            Until(() => (form = Forms().OfType<Form1>().FirstOrDefault(f => f.Visible)) != null);
        }

        public void Dispose()
        {
            if (form != null)
                form.Invoke((Action)form.Close);
            ui?.Join(5000);
            if (server != null)
                StopServer();
        }

        void Ui(Action a) => form.Invoke(a);
        T Get<T>(Func<T> f) => (T)form.Invoke(f);
        T Field<T>(string name) => (T)typeof(Form1).GetField(name, Any).GetValue(form);
        /// <summary>
        /// MethodInfo.Invoke copies out parameters back into args, which is how the parse and
        /// FindDataInContent results are read.
        /// </summary>
        object Call(string name, params object[] args) => Get(() => typeof(Form1).GetMethod(name, Any).Invoke(form, args));
        void Click(string button) => Ui(() => Field<Button>(button).PerformClick());
        string Text(string box) => Get(() => Field<Control>(box).Text);
        List<string> Output() => Get(() => Field<ListBox>("listBox_output").Items.Cast<object>().Select(o => o.ToString()).ToList());

        /// <summary>
        /// Sends a one-element batch straight to the server, bypassing the form, to read back what
        /// the server holds.
        /// </summary>
        string Rpc(string method, string parameters) => new WebClient().UploadString($"http://127.0.0.1:{port}/",
            $"[{{\"jsonrpc\":\"2.0\",\"method\":\"{method}\",\"id\":1,\"params\":{parameters}}}]");

        [Theory]
        [InlineData(true, null)]
        [InlineData(false, null)]
        [InlineData(false, "<html>Service Unavailable</html>")] // something else on the port answers with a page
        public void Connect_ShowsServerVersionOrNotConnectedWithAdvice(bool serverUp, string page)
        {
            if (serverUp)
                StartServer();
            var other = new HttpListener();
            if (page != null)
            {
                // Both host spellings are registered so the page answers whichever one the form
                // uses.
                other.Prefixes.Add($"http://localhost:{port}/");
                other.Prefixes.Add($"http://127.0.0.1:{port}/");
                other.Start();
                // Only the first request is answered, with status 503 and the page.
                other.BeginGetContext(r =>
                {
                    var response = other.EndGetContext(r).Response;
                    response.StatusCode = 503;
                    using (var w = new StreamWriter(response.OutputStream)) w.Write(page);
                }, null);
            }
            Start(port.ToString());
            other.Close();
            if (serverUp)
            {
                Assert.Matches(@"^JSON \d+\.\d+\.\d+\.\d+$", Text("textBox_serverVersion"));
                Assert.Empty(Output());
            }
            else
            {
                // A dead port and a non-JSON 503 page give the same result and the same advice.
                Assert.Equal("NOT Connected", Text("textBox_serverVersion"));
                Assert.Equal(new[] { "Check the Server connection", "Restart the application once Server is running ... " }, Output());
            }
        }

        [Fact]
        public void Motor1_UpDownStatusAndHome_PositionFollowsTheServer()
        {
            StartServer();
            Start(port.ToString());
            Ui(() => Field<NumericUpDown>("numericUpDown_move_um").Value = 1500m);
            Click("button_motormoveup");
            Assert.Equal(new[] { "Raw Response >> [{\"jsonrpc\":\"2.0\",\"result\":0,\"id\":1}]", "Result(s) >> ", "0" }, Output());
            // The position arrives asynchronously, so it is polled. 1500 is shown with three
            // decimals, "1500.000".
            Until(() => Text("textBox_motor_current_pos") == "1500.000");
            Ui(() => Field<NumericUpDown>("numericUpDown_move_um").Value = 250.5m);
            Click("button_motormovedown");
            // 1500 - 250.5 = 1249.5, shown as "1249.500".
            Until(() => Text("textBox_motor_current_pos") == "1249.500");
            Click("button_getstatus");
            Assert.Equal(new[] { "Result(s) >> ", "u32MotionStatus:0" }, Output().Skip(Output().Count - 2));
            // Homing from 1249.5 um takes the stand-in 1.25 s; Home polls the motion status until the move is over.
            Click("button_motorhome");
            // The click returns only after polling ends: the last reply has status 0, and an
            // earlier one has 64.
            Assert.Equal("Raw Response >> [{\"jsonrpc\":\"2.0\",\"result\":{\"u32MotionStatus\":0},\"id\":1}]", Output().Last());
            Assert.Contains("Raw Response >> [{\"jsonrpc\":\"2.0\",\"result\":{\"u32MotionStatus\":64},\"id\":1}]", Output());
            Until(() => Text("textBox_motor_current_pos") == "0.000");
        }

        [Fact]
        public void SystemStatus_ShowsRawAndParsedReply()
        {
            StartServer();
            Start(port.ToString());
            Click("button_systemstatus");
            var lines = Output();
            Assert.StartsWith("Raw Response >> [{\"jsonrpc\":\"2.0\",\"result\":{\"i32SystemStatus\":0,", lines[0]);
            Assert.Equal(new[] { "Result(s) >> ", "i32SystemStatus:0", "i32NumberOfDevices:6" }, lines.Skip(1).Take(3));
            Assert.StartsWith("u32UpTimeS:", lines[4]);
        }

        [Fact]
        public void Led1_EnableAndDimmingPercentReachTheServer()
        {
            StartServer();
            Start(port.ToString());
            string led() => Rpc("PFABUSLED1.IIlluminate.GetProperty", "{\"i32LEDEnable\":null,\"floatCurrentDimmingPrcnt\":null}");
            Ui(() => Field<CheckBox>("checkBox_led1_enable").Checked = true);
            Assert.Contains("\"i32LEDEnable\":1", led());
            Ui(() => Field<CheckBox>("checkBox_led1_enable").Checked = false);
            Assert.Contains("\"i32LEDEnable\":0", led());
            var bar = Field<TrackBar>("trackBar_led1_pwm");
            // Setting Value does not raise Scroll, so OnScroll is called to run the form's handler
            // that fills the percent box.
            Ui(() => { bar.Value = 40; typeof(TrackBar).GetMethod("OnScroll", Any).Invoke(bar, new object[] { EventArgs.Empty }); });
            Assert.Equal("40%", Text("textBox_led1_pwm"));
            Click("button_led1_setpwm");
            Assert.Contains("\"floatCurrentDimmingPrcnt\":40.0", led());
            Assert.Equal(new[] { "Result(s) >> ", "0" }, Output().Skip(Output().Count - 2));
        }

        [Fact]
        public void Timer_ShowsPositionThenStopsAfterFourFailures()
        {
            StartServer();
            Start(port.ToString());
            Until(() => Text("textBox_motor_current_pos") == "0.000");
            StopServer();
            // Waits until polling turns itself off, then 2.5 s more, since a tick after that would
            // add a fifth failure line.
            Until(() => !Field<bool>("bPeriodicStatusEnable"));
            Thread.Sleep(2500);
            Assert.Equal(4, Output().Count(l => l == "HTTP Status Code returned: 0 - Check Server status"));
        }

        [Fact]
        public void TryToDeserializeContent_BatchGivesEachResultInOrder_SingleErrorObjectGivesNone()
        {
            Start(port.ToString());
            List<object> parse(string content)
            {
                var args = new object[] { content, null };
                Call("TryToDeserializeContent", args);
                return (List<object>)args[1];
            }
            var batch = parse("[{\"jsonrpc\":\"2.0\",\"result\":{\"a\":1},\"id\":1},{\"jsonrpc\":\"2.0\",\"result\":7,\"id\":2}," +
                              "{\"jsonrpc\":\"2.0\",\"error\":{\"code\":-32601,\"message\":\"Method not found\",\"source\":\"X.Y.Z\",\"data\":0},\"id\":3}]");
            Assert.Equal(new Dictionary<string, string> { { "a", "1" } }, batch[0]);
            Assert.Equal("7", batch[1]);
            Assert.Equal(-32601, ((MivanexFusion_JsonErrorResponse)batch[2]).code);
            // A bare error object, not wrapped in a batch array, gives an empty list.
            Assert.Empty(parse("{\"jsonrpc\":\"2.0\",\"error\":{\"code\":-32600,\"message\":\"Invalid Request\",\"source\":\"\",\"data\":0},\"id\":1}"));
        }

        [Fact]
        public void DisplayResults_ShowsPairsErrorFieldsAndOtherObjects_NothingForAnEmptyList()
        {
            Start(port.ToString());
            int before = Output().Count;
            // An empty list prints nothing, not even the "Result(s) >> " header.
            Call("DisplayResults", new List<object>());
            Assert.Equal(before, Output().Count);
            var error = new MivanexFusion_JsonErrorResponse { code = -32602, data = 0, message = "Unknown property x", source = "A.B.C" };
            Call("DisplayResults", new List<object> { new Dictionary<string, string> { { "k", "v" } }, error, "0" });
            Assert.Equal(new[] { "Result(s) >> ", "k:v", "Code:-32602", "Data:0", "Message:Unknown property x", "Source:A.B.C", "0" },
                         Output().Skip(before));
        }

        [Theory]
        [InlineData("a", true, "1")]
        [InlineData("A", false, "")]
        public void FindDataInContent_FirstMatchInListOrder_CaseSensitive(string key, bool found, string value)
        {
            Start(port.ToString());
            // The error object and "0" are skipped. Of the two "a" entries the first wins, giving
            // "1". A miss sets the out value to "".
            var content = new List<object> { new MivanexFusion_JsonErrorResponse(), "0",
                new Dictionary<string, string> { { "a", "1" } }, new Dictionary<string, string> { { "a", "2" } } };
            var args = new object[] { content, key, null };
            Assert.Equal(found, (bool)Call("FindDataInContent", args));
            Assert.Equal(value, args[2]);
        }

        [Fact]
        public void Timer_CountsFailuresInTotal_StopsPollingAtTheFourth()
        {
            StartServer();
            Start(port.ToString());
            // The timer is stopped so that only the manual ticks below run.
            Ui(() => Field<System.Windows.Forms.Timer>("timer1").Stop());
            StopServer();
            // Three failures come first, then a success at the next tick that does not reset the
            // count. The fourth failure in total turns polling off.
            for (int i = 0; i < 3; i++)
                Call("timer1_Tick", null, EventArgs.Empty);
            StartServer();
            Call("timer1_Tick", null, EventArgs.Empty);
            Assert.True(Field<bool>("bPeriodicStatusEnable"));
            StopServer();
            Call("timer1_Tick", null, EventArgs.Empty);
            Assert.False(Field<bool>("bPeriodicStatusEnable"));
        }

        [Theory]
        [InlineData('.', "de-DE", ',')]
        [InlineData(',', "en-US", '.')]
        [InlineData('5', "de-DE", '5')]
        public void NumericKeyPress_EitherSeparatorBecomesTheCultureDecimalSeparator(char key, string culture, char expected)
        {
            Start(port.ToString());
            var e = new KeyPressEventArgs(key);
            Ui(() =>
            {
                // The culture is set on the UI thread, where the handler runs and reads it.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
                typeof(Form1).GetMethod("numeric_updown_KeyPress", Any).Invoke(form, new object[] { null, e });
            });
            Assert.Equal(expected, e.KeyChar);
        }
    }
}
