using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JSONServerDemo.Tests
{
    /// <summary>
    /// Shared by all tests: the JSON-RPC stand-in as a process (FusionServer.exe PORT) on a free port, its console
    /// lines kept, and JSONServerDemo started once as a user starts it (Program.Main on an STA thread).
    /// </summary>
    public sealed class App : IDisposable
    {
        /// <summary>
        /// FreePort releases the port before the server process binds it, so the server gets a port
        /// nothing else was given at that moment.
        /// </summary>
        public readonly int Port = MainFormTests.FreePort();
        public readonly List<string> Lines = new List<string>();
        public readonly MainForm Form;
        readonly Process server;

        public App()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FusionServer.exe");
            server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {Port}") { UseShellExecute = false, RedirectStandardOutput = true });
            // Lines arrive on a thread other than the tests', so every reader and writer locks the
            // list. A null Data marks the end of the stream and is not a line.
            server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Lines) Lines.Add(e.Data); };
            server.BeginOutputReadLine();
            // The first console line is taken as the sign the server is up. The form talks to it
            // only once Run is clicked.
            MainFormTests.Until(() => Lines.Count > 0);
            // Main is invoked with no arguments, so it must take none. The thread is a background
            // thread so a form left open cannot keep the test process alive.
            var ui = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, null)) { IsBackground = true };
            // Windows Forms needs a single-threaded apartment, and it must be set before Start.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            MainForm form = null;
            // Invoke and BeginInvoke need a window handle, so the form counts as found only once
            // its handle exists.
            MainFormTests.Until(() => (form = Application.OpenForms.OfType<MainForm>().FirstOrDefault()) != null && form.IsHandleCreated);
            Form = form;
        }

        public void Dispose()
        {
            // Dispose runs on a test thread and Close must run on the form's thread. BeginInvoke
            // posts the call without waiting on a UI thread that may be busy.
            Form.BeginInvoke((Action)Form.Close);
            // The server is killed and awaited so its port and process are gone before the next
            // test class.
            server.Kill();
            server.WaitForExit(5000);
        }
    }

    /// <summary>
    /// Each test sets the window's fields and invokes its click handlers on the window's thread, then reads back the
    /// log, the buttons, the stand-in's console (requests sent) and the stand-in's state (over JSON-RPC).
    /// </summary>
    public class MainFormTests : IClassFixture<App>
    {
        /// <summary>
        /// NonPublic is included because the designer fields and click handlers are private.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        readonly App app;
        readonly MainForm form;
        /// <summary>
        /// This is the count of server console lines before the last Start. Requests() skips them,
        /// so it shows only this run.
        /// </summary>
        int mark;

        public MainFormTests(App app)
        {
            this.app = app;
            form = app.Form;
        }

        internal static int FreePort()
        {
            // Port 0 lets the system pick a free port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        /// <summary>
        /// The condition is checked before each 50 ms sleep, so a condition already true returns at
        /// once. A TimeoutException is thrown after ms.
        /// </summary>
        internal static void Until(Func<bool> done, int ms = 30000)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.ElapsedMilliseconds > ms) throw new TimeoutException();
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Controls may be touched only on their own thread. Invoke runs f there and blocks until
        /// it returns.
        /// </summary>
        T Ui<T>(Func<T> f) => (T)form.Invoke(f);

        T Field<T>(string name) => (T)typeof(MainForm).GetField(name, Any).GetValue(form);

        string Log => Ui(() => Field<RichTextBox>("logTextBox").Text);

        /// <summary>Run, Pause (enabled, text) and Stop as the user sees them.</summary>
        string Buttons => Ui(() => $"{Field<Button>("startScriptButton").Enabled} {Field<Button>("pauseButton").Enabled} {Field<Button>("pauseButton").Text} {Field<Button>("stopButton").Enabled}");

        /// <summary>
        /// Handlers take (sender, EventArgs) and are given a null sender. The call returns once the
        /// handler does, not when the run ends.
        /// </summary>
        void Click(string handler) => Ui(() => typeof(MainForm).GetMethod(handler, Any).Invoke(form, new object[] { null, EventArgs.Empty }));

        /// <summary>The stand-in's console lines since the last Start.</summary>
        List<string> Requests()
        {
            // The list is copied under the lock because output lines are appended on another
            // thread.
            lock (app.Lines) return app.Lines.Skip(mark).ToList();
        }

        JToken Rpc(string method, JObject parameters)
        {
            using (var web = new WebClient())
            {
                // The request is a JSON-RPC 2.0 envelope with a fixed id, since each WebClient
                // makes one call. Only "result" is returned, which is null when the reply has
                // none.
                string reply = web.UploadString($"http://localhost:{app.Port}/", new JObject(new JProperty("jsonrpc", "2.0"), new JProperty("id", 1), new JProperty("method", method), new JProperty("params", parameters)).ToString());
                return JObject.Parse(reply)["result"];
            }
        }

        /// <summary>Writes the sections into a script file, fills Host Name and Script File and clicks Run.</summary>
        void Start(string sections, string host = null)
        {
            // Every run uses the same file, overwritten each time. This relies on the tests of one
            // class not running in parallel.
            string file = Path.Combine(Path.GetTempPath(), "JSONServerDemo.Tests.xml");
            File.WriteAllText(file, "<Script>" + sections + "</Script>");
            // The mark is taken before the click, so requests of this run are never skipped.
            lock (app.Lines) mark = app.Lines.Count;
            // With no scheme given, the form adds one (see
            // HostName_GetsHttpAndPort991WhenNoneIsGiven).
            Ui(() => Field<TextBox>("ipTextBox").Text = host ?? "localhost:" + app.Port);
            Ui(() => Field<TextBox>("filenameTextBox").Text = file);
            Click("startScriptButton_Click");
        }

        string Finish()
        {
            // Every run ends its log with "test finished", even one that failed, so this is the
            // one end signal.
            Until(() => Log.EndsWith("test finished\n"), 60000);
            return Log;
        }

        [Fact]
        public void ScriptRunsToTestFinished_AndTheStandInAgrees()
        {
            // The LED is switched off first, so reading 1 at the end proves the script wrote it.
            // Server state outlives each test.
            Rpc("PFABUSLED1.IIlluminate.SetProperty", new JObject(new JProperty("i32LEDEnable", 0)));
            Start("<Actions Name='A'>" +
                "<Action DeviceName='Focus' Description='speed' FunctionName='SetVelocity' Value='5'/>" +
                "<Action DeviceName='Zoom' Description='zoom speed' FunctionName='SetVelocity' Value='4'/>" +
                "<Action DeviceName='Focus' Description='to 100' FunctionName='MoveAbs' Value='100'/>" +
                "<Action DeviceName='Lamp' Description='lamp' FunctionName='LedEnable' Value='1'/>" +
                "<Action DeviceName='Focus' Description='spin' FunctionName='Spin'/>" +
                "<Action DeviceName='Focus' Description='bad speed' FunctionName='SetVelocity' Value='fast'/>" +
                "</Actions><Actions Name='B' Repeat='2'>" +
                "<Action DeviceName='Focus' Description='down 30' FunctionName='MoveDown' Value='30'/>" +
                "<Action DeviceName='Led' Description='led on' FunctionName='LedEnable' Value='1' Delay='100'/>" +
                "</Actions>");
            // These are the log lines of one pass of B. MoveDown polls until stopped and logs
            // "Movement Finished!"; LedEnable does not.
            string[] pass = { "down 30", "Movement Finished!", "led on" };
            // An unknown device, an unknown function and a value that does not parse are each
            // logged, and the run goes on to the next action.
            Assert.Equal(string.Join("\n", new[] {
                "running tests on address: http://localhost:" + app.Port, "Starting Section A", "speed", "zoom speed",
                "to 100", "Movement Finished!", "lamp", "device: Lamp not recognized", "spin", "command: Spin not recognized",
                "bad speed", "could not parse value: fast used for set velocity, please input a float value",
                "Starting Section B", "Repeating 2 times" }.Concat(pass).Concat(pass)) + "\ntest finished\n", Finish());

            // Down is a negative distance: MoveDown 30 becomes -30.0 µm.
            string down = "OBTEROMotor1.IMotion.MoveDistanceUm {\"i32ControllerIndex\":0,\"floatDistanceUm\":-30.0}";
            string led = "PFABUSLED1.IIlluminate.SetProperty {\"i32ControllerIndex\":0,\"i32LEDEnable\":1}";
            // Lamp, Spin and "fast" send nothing. Polls are left out because their number depends
            // on timing.
            Assert.Equal(new[] {
                "OBTEROMotor1.IMotion.SetProperty {\"i32ControllerIndex\":0,\"floatTargetSpeedmm_S\":5.0}",
                "OBTEROMotor2.IMotion.SetProperty {\"i32ControllerIndex\":0,\"floatTargetSpeedmm_S\":4.0}",
                "OBTEROMotor1.IMotion.MoveToPosition {\"i32ControllerIndex\":0,\"floatPositionUm\":100.0}",
                down, led, down, led }, Requests().Where(l => !l.Contains("GetProperty")));
            // The position is 100 - 30 - 30 = 40. The speed stays 5 because the bad value was
            // never sent.
            Assert.Equal("{\"floatCurrentAbsPositionUm\":40.0,\"floatTargetSpeedmm_S\":5.0}",
                Rpc("OBTEROMotor1.IMotion.GetProperty", JObject.Parse("{floatCurrentAbsPositionUm:null,floatTargetSpeedmm_S:null}")).ToString(Formatting.None));
            Assert.Equal(4.0, (double)Rpc("OBTEROMotor2.IMotion.GetProperty", JObject.Parse("{floatTargetSpeedmm_S:null}"))["floatTargetSpeedmm_S"]);
            Assert.Equal(1, (int)Rpc("PFABUSLED1.IIlluminate.GetProperty", JObject.Parse("{i32LEDEnable:null}"))["i32LEDEnable"]);
        }

        [Fact]
        public void PauseWaitsForTheNextAction_ResumeGoesOn_StopEndsTheRun()
        {
            // Repeat 0 repeats until stopped.
            Start("<Actions Repeat='0'><Action DeviceName='Led' Description='on' FunctionName='LedEnable' Value='1' Delay='200'/></Actions>");
            // While a run is going, Run is disabled and Pause and Stop are enabled.
            Assert.Equal("False True Pause True", Buttons);
            // The test waits for a first request and then the next one, so Pause is clicked just
            // after a send.
            Until(() => Requests().Count > 0);
            int sent = Requests().Count;
            Until(() => Requests().Count > sent); // just after a request: the next action is 200 ms + 500 ms away

            Click("pauseButton_Click");
            // After Pause all three stay disabled until the run reaches the next action and stops
            // there.
            Assert.Equal("False False Pause False", Buttons);
            Until(() => Log.EndsWith("test paused\n"));
            Assert.Equal("False True Resume True", Buttons);
            sent = Requests().Count;
            // 1.5 s is more than one cycle of 200 + 500 ms, so an action taken while paused would
            // show here.
            Thread.Sleep(1500);
            Assert.Equal(sent, Requests().Count);

            Click("pauseButton_Click");
            Assert.Equal("False True Pause True", Buttons);
            Until(() => Requests().Count > sent);

            Click("stopButton_Click");
            Assert.Equal("False False Pause False", Buttons);
            // "test resumed..." followed by the action's description shows the run went on at the
            // next action.
            Assert.Contains("test resumed...\non\n", Finish());
            // Once the run has ended, only Run is enabled.
            Assert.Equal("True False Pause False", Buttons);
        }

        [Fact]
        public void DisplayJsonEchoesEachRequestButThePolls()
        {
            // The box is unchecked after the run because the form is shared with later tests.
            Ui(() => Field<CheckBox>("displayJSONCheckbox").Checked = true);
            Start("<Actions><Action DeviceName='Led' FunctionName='Illumination' Value='30'/><Action DeviceName='Focus' FunctionName='MoveUp' Value='0'/></Actions>");
            string log = Finish();
            Ui(() => Field<CheckBox>("displayJSONCheckbox").Checked = false);

            // Each echo is "json: " and an indented object. The lazy match stops at the first "}"
            // at the start of a line, which is the outer brace, since nested braces are indented.
            var echoed = Regex.Matches(log, "json: (\\{.*?\n\\})", RegexOptions.Singleline).Cast<Match>().Select(m => JObject.Parse(m.Groups[1].Value));
            Assert.Equal("PFABUSLED1.IIlluminate.SetProperty {\"i32ControllerIndex\":0,\"floatCurrentDimmingPrcnt\":30.0}\n" +
                "OBTEROMotor1.IMotion.MoveDistanceUm {\"i32ControllerIndex\":0,\"floatDistanceUm\":0.0}",
                string.Join("\n", echoed.Select(j => j["method"] + " " + j["params"].ToString(Formatting.None))));
            // There is one GetProperty for Illumination and one movement poll for MoveUp 0.
            // Neither is echoed.
            Assert.Equal(2, Requests().Count(l => l.Contains("GetProperty")));
        }

        [Fact]
        public void OpenFileButtonFillsScriptFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "JSONServerDemo.Tests.picked.xml");
            File.WriteAllText(file, "<Script/>");
            // Mono's dialog opens in the folder it last showed (or on a Desktop that may not exist, where Open only
            // shows a box): start it where the file is, as a user would browse there.
            Ui(() => Field<OpenFileDialog>("openFileDialog").InitialDirectory = Path.GetTempPath());
            // The handler shows a modal dialog and does not return until it closes, so it is
            // posted rather than invoked.
            form.BeginInvoke((Action)(() => Click("openFileButton_Click")));
            Form dialog = null;
            Until(() => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible)) != null);
            try
            {
                Ui(() =>
                {
                    // The list grows while it is walked by index, which visits every nested
                    // control. A foreach would throw here.
                    var all = new List<Control> { dialog };
                    for (int i = 0; i < all.Count; i++)
                        all.AddRange(all[i].Controls.Cast<Control>());
                    all.OfType<ComboBox>().First(c => c.Text == "Select a xml file").Text = file;
                    // Open is posted so that this call returns before the dialog closes and the
                    // handler resumes.
                    dialog.BeginInvoke((Action)all.OfType<Button>().First(b => b.Text == "Open").PerformClick);
                    return 0;
                });
                Until(() => Ui(() => Field<TextBox>("filenameTextBox").Text) == file);
            }
            finally
            {
                // Any box or dialog left open is closed, newest first, so later tests see only the
                // main form. ToList is used because Close changes OpenForms.
                Ui(() => { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f != form).Reverse().ToList()) f.Close(); return 0; });
            }
        }

        [Fact]
        public void MissingScriptFile_IsLogged_AndTheRunEnds()
        {
            // This file is never written, so Start cannot be used.
            string file = Path.Combine(Path.GetTempPath(), "JSONServerDemo.Tests.missing.xml");
            Ui(() => Field<TextBox>("ipTextBox").Text = "localhost:" + app.Port);
            Ui(() => Field<TextBox>("filenameTextBox").Text = file);
            Click("startScriptButton_Click");
            // The path is escaped because it holds dots and may hold other regex characters.
            Assert.Matches($"^running tests on address: http://localhost:{app.Port}\n.*{Regex.Escape(file)}.*\ntest finished\n$", Finish());
            Assert.Equal("True False Pause False", Buttons);
        }

        [Theory]
        [InlineData("2", "Repeating 2 times\n", 2)]
        [InlineData("0", "Repeating infinite times\n", 0)]
        [InlineData("x", "", 1)]
        public void Repeat_RunsTheSectionThatManyTimes_ZeroUntilStopped(string repeat, string said, int passes)
        {
            // The action has no Description, so each pass logs an empty line before the device
            // error.
            Start($"<Actions Name='S' Repeat='{repeat}'><Action DeviceName='Lamp' Delay='100'/></Actions>");
            if (passes == 0)
            {
                Until(() => Regex.Matches(Log, "Lamp").Count >= 3);
                Click("stopButton_Click");
            }
            string log = Finish();
            // "x" is not a number: there is no "Repeating" line, and the section runs once.
            Assert.Contains("Starting Section S\n" + said + "\ndevice: Lamp not recognized\n", log);
            // Each pass logs "Lamp" once. With Repeat 0, passes go on until Stop takes effect, so
            // only a lower bound holds.
            Assert.InRange(Regex.Matches(log, "Lamp").Count, passes == 0 ? 3 : passes, passes == 0 ? 1000 : passes);
        }

        [Theory]
        [InlineData("1,000.5", JSONOBJECTTYPES.DOUBLE, "1000.5")]
        [InlineData("1.000,5", JSONOBJECTTYPES.DOUBLE, "1000.5")]
        [InlineData("-250", JSONOBJECTTYPES.DOUBLE, "-250.0")]
        [InlineData("-12,5", JSONOBJECTTYPES.DOUBLE, "-12.5")]
        [InlineData("7", JSONOBJECTTYPES.INT, "7")]
        [InlineData(null, JSONOBJECTTYPES.NULL, "null")]
        [InlineData("abc", JSONOBJECTTYPES.DOUBLE, "parameter: p has incorrect value: abc expected paramter of type: DOUBLE")]
        [InlineData("99999999999", JSONOBJECTTYPES.INT, "parameter: p has out of bounds value: 99999999999")]
        public void AddParameters_ReadsBothNumberFormats_AndLogsFormatAndOverflowErrors(string value, JSONOBJECTTYPES type, string expected)
        {
            // The second element receives the out JObject; MethodInfo.Invoke writes out values
            // back into the array.
            object[] args = { new List<JsonParameter> { new JsonParameter("p", value, type) }, null };
            bool ok = Ui(() => (bool)typeof(MainForm).GetMethod("AddParameters", Any).Invoke(form, args));
            // False is returned exactly when an error line is logged.
            Assert.Equal(!expected.StartsWith("parameter"), ok);
            if (ok)
                Assert.Equal("{\"i32ControllerIndex\":0,\"p\":" + expected + "}", ((JObject)args[1]).ToString(Formatting.None));
            else
                Assert.EndsWith(expected + "\n", Log);
        }

        [Theory]
        [InlineData("RingLight", "OBTERORingLight", 0, "floatVoltageDimmingPrcnt")]
        [InlineData("Led", "PFABUSLED1", 0, "floatCurrentDimmingPrcnt")]
        [InlineData("Led", "PFABUSLED1", 3, "floatDutyCyclePrcnt")]
        public void Illumination_WritesThePropertyOfTheLightAndMode(string device, string light, int mode, string written)
        {
            string[] all = { "floatCurrentDimmingPrcnt", "floatVoltageDimmingPrcnt", "floatDutyCyclePrcnt" };
            // All three properties are zeroed and the mode is set, so only the written one can
            // read 33.5.
            Rpc(light + ".IIlluminate.SetProperty", new JObject(all.Select(p => new JProperty(p, 0.0))) { ["i32Mode"] = mode });
            Start($"<Actions><Action DeviceName='{device}' FunctionName='Illumination' Value='33,5'/></Actions>");
            Finish();
            JToken state = Rpc(light + ".IIlluminate.GetProperty", new JObject(all.Select(p => new JProperty(p, (object)null))));
            // The mode is put back to 0 for later tests before asserting, so a failure does not
            // leak it.
            Rpc(light + ".IIlluminate.SetProperty", new JObject(new JProperty("i32Mode", 0)));
            Assert.Equal(all.Select(p => p == written ? 33.5 : 0.0), all.Select(p => (double)state[p]));
        }

        [Theory]
        [InlineData("1", "MoveUp", "3000", "MoveDistanceUm", 2, 9)] // moving at the first poll: polled again until stopped
        [InlineData("1", "MoveUp", "0", "MoveDistanceUm", 1, 1)]    // stopped at the first poll
        [InlineData("1000", "Home", "", "Home", 2, 2)]             // home: stopped, then read again 2 s later
        public void MovementPoll_WaitsWhileMoving_AndReadsHomeTwice(string speed, string function, string value, string method, int min, int max)
        {
            // SetVelocity comes first. At speed 1 a 3000 µm move keeps moving over several polls.
            Start($"<Actions><Action DeviceName='Focus' FunctionName='SetVelocity' Value='{speed}'/><Action DeviceName='Focus' FunctionName='{function}' Value='{value}'/></Actions>");
            Assert.EndsWith("Movement Finished!\ntest finished\n", Finish());
            // Only polls after the move request are counted, not those of SetVelocity.
            var after = Requests().SkipWhile(l => !l.StartsWith("OBTEROMotor1.IMotion." + method));
            Assert.InRange(after.Count(l => l.Contains("GetProperty")), min, max);
        }

        [Theory]
        [InlineData("localhost", "http://localhost:991")]
        [InlineData("http://localhost", "http://localhost:991")]
        [InlineData("https://host:5", "https://host:5")]
        public void HostName_GetsHttpAndPort991WhenNoneIsGiven(string host, string address)
        {
            // No sections: the run only logs the address and ends.
            Start("", host);
            Assert.Equal($"running tests on address: {address}\ntest finished\n", Finish());
        }

        [Fact]
        public void NoListener_EachFailedRequestIsLogged_AndTheRunEnds()
        {
            // A port with no listener makes each request fail at once.
            int port = FreePort();
            Start("<Actions><Action DeviceName='Led' Description='on' FunctionName='LedEnable' Value='1'/>" +
                "<Action DeviceName='Led' Description='dim' FunctionName='Illumination' Value='5'/>" +
                "<Action DeviceName='Focus' Description='up' FunctionName='MoveUp' Value='5'/></Actions>", "localhost:" + port);
            // The run goes on after every failed request. MoveUp logs three failures before the
            // run ends.
            Assert.Equal($"running tests on address: http://localhost:{port}\non\nrequest failed\ndim\nrequest failed\nfailed to get property\n" +
                "up\nrequest failed\nrequest failed\nrequest failed\ntest finished\n", Finish());
        }
    }
}
