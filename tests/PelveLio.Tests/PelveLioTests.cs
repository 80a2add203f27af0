// Tests of the update tool PelveLio: one per use of the tool through Program.Main and the handlers of
// Form_Update, then the rules the jobs rest on. The controller is the stand-in stubs/GaltezaController, run in-process;
// a serial line is a socat pty pair, which Mono opens only with LD_PRELOAD=stubs/ptyioctl/bin/libptyioctl.so.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using GaltezaController;
using Xunit;

namespace PelveLio.Tests
{
    /// <summary>Runs Program.Main on the UI thread; every box or dialog met is recorded as "caption|text" (a
    /// dialog's text is its type name) and closed with answer's result. All runs share one UI thread, since Mono's
    /// WindowsFormsSynchronizationContext posts (await, BackgroundWorker) to the thread that first used it.</summary>
    sealed class Tool : IDisposable
    {
        /// <summary>
        /// A single queue feeds one STA thread shared by every Tool.
        /// </summary>
        static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();
        public readonly List<string> Boxes = new List<string>();
        public Form_Update Form;
        readonly Func<string, DialogResult> answer;
        readonly ManualResetEvent ended = new ManualResetEvent(false);
        readonly Thread watcher;
        volatile bool done;

        static Tool()
        {
            // GetConsumingEnumerable blocks until work arrives and never completes. The thread is
            // a background thread so the process can still exit.
            var ui = new Thread(() => { foreach (Action action in uiWork.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        public Tool(Func<string, DialogResult> answer, string[] args)
        {
            // With no answer given, every box is closed with OK.
            this.answer = answer ?? (box => DialogResult.OK);
            // The watcher starts before Main, so a box shown during startup is answered. Otherwise
            // ShowDialog would block the shared UI thread.
            watcher = new Thread(Watch) { IsBackground = true };
            watcher.Start();
            uiWork.Add(() =>
            {
                // args is wrapped in object[] because Invoke spreads an array into parameters.
                try { typeof(Form_Update).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
                catch (TargetInvocationException) { }   // a console start that failed leaves Application.Run a closed form
                ended.Set();
            });
            // The wait ends on either a visible form or Main returning. Form stays null when a
            // console start ends without one.
            PelveLioTests.Wait(() => Ended || (Form = Forms().OfType<Form_Update>().FirstOrDefault(f => f.Visible)) != null, 60, "the form");
        }

        /// <summary>
        /// WaitOne(0) tests the event without blocking.
        /// </summary>
        public bool Ended { get { return ended.WaitOne(0); } }

        public bool Saw(string box) { lock (Boxes) return Boxes.Any(b => b.StartsWith(box)); }

        static Form[] Forms()
        {
            // OpenForms is read off the UI thread and throws if it changes meanwhile. The next
            // pass tries again.
            try { return Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return new Form[0]; }
        }

        void Watch()
        {
            // A box stays visible until it closes; the set records and answers it only once.
            var met = new HashSet<Form>();
            while (!done)
            {
                foreach (Form f in Forms().Where(f => !(f is Form_Update) && f.Visible && met.Add(f)))
                {
                    // Message boxes keep their text in the private field msgbox_text. Other
                    // dialogs lack it and are recorded by type name.
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    string box = f.Text + "|" + (text != null ? text.GetValue(f) : f.GetType().Name);
                    lock (Boxes) Boxes.Add(box);
                    DialogResult result = answer(box);
                    // Setting DialogResult closes a modal form. It is posted because f belongs to
                    // the UI thread and answer runs on the watcher thread.
                    f.BeginInvoke(new MethodInvoker(() => f.DialogResult = result));
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>Runs f on the UI thread, as an event handler runs.</summary>
        public T On<T>(Func<T> f)
        {
            // This is a timed wait instead of Invoke, so a UI thread stuck in a dialog or loop
            // fails the test after two minutes instead of hanging it.
            IAsyncResult r = Form.BeginInvoke(f);
            if (!r.AsyncWaitHandle.WaitOne(120000))
                throw new TimeoutException("UI thread busy");
            return (T)Form.EndInvoke(r);
        }

        public T Field<T>(string name)
        {
            return (T)typeof(Form_Update).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public string Text(string control) { return On(() => Field<Control>(control).Text); }

        public void Call(string method, params object[] args)
        {
            On(() => typeof(Form_Update).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args));
        }

        public void Click(string handler) { Call(handler, null, EventArgs.Empty); }

        public void SelectFile(string path)
        {
            // A dialog that is never shown, with only FileName set, takes the place of the user's
            // pick.
            On(() => typeof(Form_Update).GetMethod("EnableUpdate", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Form, new object[] { new OpenFileDialog { FileName = path } }));
        }

        public void Dispose()
        {
            // BeginInvoke throws InvalidOperationException once the form's handle is gone.
            try { if (!Ended && Form != null) Form.BeginInvoke(new MethodInvoker(Form.Close)); }
            catch (InvalidOperationException) { }   // already closed
            // Main must return before the next test posts to the shared UI thread. The watcher
            // stops only after that, so boxes shown while closing are still answered.
            ended.WaitOne(15000);
            done = true;
            watcher.Join(5000);
        }
    }

    public class PelveLioTests : IDisposable
    {
        /// <summary>
        /// These are fixed paths; socat creates both links.
        /// </summary>
        const string ToolPort = "/dev/ttyUSBCOM8", StandinPort = "/dev/ttyUSBCOM9";
        readonly List<Action> cleanup = new List<Action>();

        public void Dispose()
        {
            // Cleanup runs in reverse order of registration. The tool closes before the controller
            // stops, and socat is killed after both.
            for (int i = cleanup.Count - 1; i >= 0; i--)
                cleanup[i]();
        }

        internal static void Wait(Func<bool> condition, int seconds, string what)
        {
            for (Stopwatch watch = Stopwatch.StartNew(); !condition(); Thread.Sleep(100))
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("Waited in vain for " + what);
        }

        Controller Standin(params string[] args)
        {
            // The controller's log goes to a StringWriter so tests can read it afterwards.
            var controller = new Controller(args) { Log = new StringWriter() };
            controller.Start();
            cleanup.Add(controller.Stop);
            return controller;
        }

        Tool Start(Func<string, DialogResult> answer, params string[] args)
        {
            var tool = new Tool(answer, args);
            cleanup.Add(tool.Dispose);
            return tool;
        }

        /// <summary>A serial line: ToolPort and StandinPort joined by socat.</summary>
        void SerialLine()
        {
            Assert.True((Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "").Contains("libptyioctl"),
                "serial-line tests need LD_PRELOAD=stubs/ptyioctl/bin/libptyioctl.so");
            // Links left from an earlier run are removed; File.Delete does nothing for a missing
            // file.
            foreach (string link in new[] { ToolPort, StandinPort })
                File.Delete(link);
            Process socat = Process.Start(new ProcessStartInfo("socat",
                string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", ToolPort, StandinPort)) { UseShellExecute = false });
            cleanup.Add(() =>
            {
                socat.Kill();
                socat.WaitForExit(5000);
                File.Delete(ToolPort);
                File.Delete(StandinPort);
            });
            // The links appear only once socat has opened both ptys.
            Wait(() => File.Exists(ToolPort) && File.Exists(StandinPort), 10, "the socat links");
        }

        /// <summary>Starts the tool without arguments and connects as a user does on the serial line.</summary>
        Tool ConnectOnSerialLine()
        {
            Tool tool = Start(null);
            // SelectedItem takes only an entry of the list, so ToolPort must be among the ports
            // the form listed.
            tool.On(() => tool.Field<ComboBox>("comboBox_serialport").SelectedItem = ToolPort);
            tool.Click("button_Connect_Click");
            return tool;
        }

        GALTEZA_Common_Modbus Common()
        {
            var common = new GALTEZA_Common_Modbus(false);
            Assert.True(common.Connect("127.0.0.1", 115200, 1));
            cleanup.Add(() => common.Disconnect());
            return common;
        }

        static string Record(int type, int address, IEnumerable<byte> data)
        {
            // This is an Intel HEX record: count, address high and low, type, data, then the two's
            // complement of the byte sum. For example, the end-of-file record is ":00000001FF",
            // where the sum is 1 and the checksum 0xFF.
            var bytes = new List<byte> { (byte)data.Count(), (byte)(address >> 8), (byte)address, (byte)type };
            bytes.AddRange(data);
            return ":" + string.Concat(bytes.Select(b => b.ToString("X2"))) + ((byte)-bytes.Sum(b => b)).ToString("X2");
        }

        static byte[] Image(int count)
        {
            // i * 7 + 3, wrapping at 256, gives varied bytes, so a byte out of place shows.
            return Enumerable.Range(0, count).Select(i => (byte)(i * 7 + 3)).ToArray();
        }

        /// <summary>The image padded with 0xFF up to length, as ToMemoryBlock(128) makes it.</summary>
        static byte[] Padded(int count, int length)
        {
            // Padded(312, 512) is the 312 image bytes followed by 200 bytes of 0xFF.
            return Image(count).Concat(Enumerable.Repeat((byte)0xFF, length - count)).ToArray();
        }

        /// <summary>An update file: extended linear address 0x0001, the image in 16-byte data records with one tag
        /// on each of the first four, then the end-of-file record. "bad" spoils a data byte under its checksum.</summary>
        string Mcs(string spec = "", int bytes = 312, string eol = "\r\n")
        {
            var tags = new Dictionary<string, string> { { "PN", "PN100200,PN123456" }, { "FV", "FV1.3.0.0" }, { "GI", "GI654321" }, { "SP", "SP115200" } };
            foreach (string[] change in spec.Split(' ').Where(s => s.Contains("=")).Select(s => s.Split('=')))
                tags[change[0]] = change[1] == "" ? null : (change[0] == "PN" ? "" : change[0]) + change[1];
            byte[] image = Image(bytes);
            // This is an extended linear address record for 0x0001, so data offset 0 lands at
            // 0x10000.
            var lines = new List<string> { Record(4, 0, new byte[] { 0, 1 }) };
            // 312 bytes make 20 data records: 19 of 16 bytes and one of 8.
            for (int at = 0; at < bytes; at += 16)
                lines.Add(Record(0, at, image.Skip(at).Take(16)));
            // Dropped tags are skipped, so the tags that are left move up to the first data
            // records.
            string[] present = tags.Values.Where(t => t != null).ToArray();
            for (int i = 0; i < present.Length; i++)
                lines[1 + i] += ";" + present[i];
            if (spec.Contains("bad"))
                lines[6] = lines[6].Substring(0, 9) + (lines[6][9] == '0' ? '1' : '0') + lines[6].Substring(10);
            lines.Add(Record(1, 0, new byte[0]));
            string path = Path.GetTempFileName();
            // Every line ends with eol, including the last.
            File.WriteAllText(path, string.Join(eol, lines) + eol);
            cleanup.Add(() => File.Delete(path));
            return path;
        }

        [Fact]
        public void StartWithoutArguments_FillsTheFormFromInitCfg()
        {
            Tool tool = Start(null);

            // The list must hold exactly the system's port names, in the same order.
            Assert.Equal(SerialPort.GetPortNames(), tool.On(() => tool.Field<ComboBox>("comboBox_serialport").Items.Cast<string>().ToArray()));
            Assert.Equal("115200", tool.Text("comboBox_baudrate"));
            Assert.Equal(1m, tool.On(() => tool.Field<NumericUpDown>("numericUpDown_NodeAddress").Value));
            Assert.Equal("Connect", tool.Text("button_Connect"));
            Assert.False(tool.On(() => tool.Field<GroupBox>("groupBox_program").Visible));
            Assert.Empty(tool.Boxes);
        }

        [Fact]
        public void StartWithAnAddress_ConnectsAtOnceOverTcpAndDisconnects()
        {
            Standin();
            Tool tool = Start(null, "127.0.0.1", "1");

            Assert.Equal("Disconnect", tool.Text("button_Connect"));
            Assert.Equal("123456ABC", tool.Text("bitStreamPartNumberValue"));
            Assert.Equal("100200", tool.Text("partNumberValue"));
            Assert.Equal("1.2.3.4", tool.Text("firmwareVerValue"));
            Assert.Equal(ECONTROLLER.E_COMMON, tool.Field<ECONTROLLER>("m_eControllerType"));

            tool.Click("button_Connect_Click");
            Assert.Equal("Connect", tool.Text("button_Connect"));
            Assert.Equal("Disconnected", tool.On(() => tool.Field<ToolStripStatusLabel>("toolStripStatusLabel1").Text));
            // The TCP client is reached through private fields to show that Disconnect closed it.
            object link = typeof(GALTEZA_Common_Modbus).GetField("modbusInterface", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tool.Field<GALTEZA_Common_Modbus>("_GALTEZA_Common"));
            var tcp = (TcpClient)typeof(Modbus_Interface).GetField("_tcpClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(link);
            Assert.Throws<ObjectDisposedException>(() => tcp.GetStream());   // the socket is closed
            Assert.False(tool.On(() => tool.Field<GroupBox>("groupBox_program").Visible));
            Assert.Empty(tool.Boxes);
        }

        [Theory]
        [InlineData("127.0.0.1")]   // Modbus TCP, port 502
        [InlineData("Server")]      // a pipe name without its comma: no pipe path to open
        [InlineData(".,COM3")]      // the pipe \\.\pipe\MivanexFusionPipeCOM3 is missing: the native context is freed once
        public void StartWithAnAddressWhereNothingAnswers_ShowsTheConnectionBoxAndEnds(string name)
        {
            Tool tool = Start(null, name, "1");

            Wait(() => tool.Ended, 30, "the program to end");
            // Only captions are compared, because the box text varies with the address.
            Assert.Equal(new[] { "Connection to controller failed|" }, tool.Boxes.Select(b => b.Substring(0, b.IndexOf('|') + 1)));
        }

        [Theory]
        [InlineData("--ascii", "9600", true, "123456", ECONTROLLER.E_UNKOWN)]     // ASCII "VR;" answers first
        [InlineData("", "9600", false, "123456ABC", ECONTROLLER.E_HPLED)]        // then Modbus RTU at 9600
        [InlineData("--node 5", "", false, "", ECONTROLLER.E_UNKOWN)]            // nothing at node 1: failure box
        public void ConnectOnASerialLine_TriesAsciiThenModbus(string options, string baudrate, bool ascii, string bitstream, ECONTROLLER type)
        {
            SerialLine();
            // Empty entries are removed, so options "" adds no arguments.
            Standin(new[] { "--serial", StandinPort }.Concat(options.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
            Tool tool = ConnectOnSerialLine();

            Assert.Equal(bitstream == "" ? "Connect" : "Disconnect", tool.Text("button_Connect"));
            Assert.Equal(bitstream == "", tool.Saw("Connection to controller failed|"));
            Assert.Equal(ascii, tool.On(() => tool.Field<CheckBox>("checkBox_ASCIIStart").Checked));
            Assert.Equal(type, tool.Field<ECONTROLLER>("m_eControllerType"));
            if (bitstream != "")
            {
                Assert.Equal(baudrate, tool.Text("comboBox_baudrate"));
                Assert.Equal(bitstream, tool.Text("bitStreamPartNumberValue"));
                Assert.Equal("N/A", tool.Text("partNumberValue"));
            }
        }

        [Theory]
        [InlineData("7", false, "Node detected = 7")]
        [InlineData("200", true, "Node detection cancelled")]
        public void ScanNodeAddresses_FindsTheFirstNodeThatAnswersOrStops(string node, bool stop, string result)
        {
            SerialLine();
            Standin("--serial", StandinPort, "--node", node);
            Tool tool = Start(null);
            tool.On(() => tool.Field<ComboBox>("comboBox_serialport").SelectedItem = ToolPort);
            // The worker is read once; IsBusy is then polled from the test thread.
            var worker = tool.Field<BackgroundWorker>("backgroundWorker_ScanNodeAddresses");
            if (!stop)
            {
                // Connected once before, Program stays checked: the next connection alone resets the "Stop" button.
                tool.On(() => tool.Field<NumericUpDown>("numericUpDown_NodeAddress").Value = 7);
                tool.Click("button_Connect_Click");
                // The second click disconnects again, leaving the state described above.
                tool.Click("button_Connect_Click");
            }

            tool.Click("scanNodeAddressesToolStripMenuItem_Click");
            if (stop)
            {
                // The scan has passed node 1 and the controller sits at node 200, so Stop comes
                // long before it is found.
                Wait(() => tool.Text("label_progression").StartsWith("Checking Node: 2/"), 30, "the scan to start");
                Assert.Equal("Stop", tool.Text("button_update"));
                // While scanning, the update button reads Stop and its handler cancels the scan.
                tool.Click("ButtonUpdateClick");
            }
            Wait(() => !worker.IsBusy, 120, "the scan to end");

            Assert.True(tool.Saw("Node address detection|"));
            Assert.Equal(result, tool.Text("label_progression"));
            if (!stop)
            {
                tool.Click("button_Connect_Click");
                // Reconnecting restores the update button's text.
                Assert.Equal("Program and Verify", tool.Text("button_update"));
            }
        }

        [Theory]
        [InlineData("", "", "", DialogResult.OK, true)]   // newer version, listed EEPROM part number
        [InlineData("", "FV=1.2.3.4", "Firmware Update|", DialogResult.Yes, true)]
        [InlineData("", "FV=1.2.3.4", "Firmware Update|", DialogResult.No, false)]
        [InlineData("", "FV=1.1.9.9", "Firmware Downgrade|", DialogResult.Yes, true)]
        [InlineData("", "PN=PN999999", "MCS file is not compatible with the controller|Controller Part number", DialogResult.OK, false)]
        [InlineData("", "GI=", "MCS File Error|MCS file does not contain necessary fields", DialogResult.OK, false)]
        [InlineData("", "bad", "MCS File Error|MCS file corrupted", DialogResult.OK, false)]
        // No firmware version read: the bitstream part number decides, or the gold-image number.
        [InlineData("--version 0.0.0.0 --pn 654321", "", "Gold Image Bitstream|", DialogResult.OK, true)]
        [InlineData("--version 0.0.0.0 --pn 111111", "", "MCS file is not compatible with the controller|Bitstream", DialogResult.OK, false)]
        public void SelectAFile_AcceptsAsksOrRefuses(string options, string file, string box, DialogResult answer, bool enabled)
        {
            Standin(options.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            Tool tool = Start(b => answer, "127.0.0.1", "1");

            tool.SelectFile(Mcs(file));

            // Each box is cut to the length of the expected prefix. An empty box means no box at
            // all.
            Assert.Equal(box == "" ? new string[0] : new[] { box }, tool.Boxes.Select(b => b.Substring(0, Math.Min(b.Length, box.Length))));
            Assert.Equal(enabled, tool.On(() => tool.Field<Button>("button_update").Enabled));
            Assert.Equal(box.StartsWith("Gold"), tool.Field<bool>("_DeviceBitstreamIsGoldImage"));
        }

        [Theory]
        [InlineData("tcp", true)]     // Modbus TCP from a console start: jump to the gold image, program, verify, field image
        [InlineData("ascii", true)]   // serial line in ASCII start mode: "JUMPC;", then Modbus RTU at node 1
        [InlineData("pipe", true)]    // the JSON server's pipe from a console start, RTU through libmodbus; node 5,
                                      // so the gold image is found at node 1 after a read at node 5 fails
        [InlineData("tcp", false)]    // Verify only, of a file never programmed: verification fails, the update too
        public void ProgramAndVerify_UpdatesTheController(string line, bool program)
        {
            Controller controller;
            Tool tool;
            if (line == "tcp")
            {
                controller = Standin();
                tool = Start(null, "127.0.0.1", "1");
            }
            else if (line == "ascii")
            {
                SerialLine();
                controller = Standin("--serial", StandinPort, "--ascii", "--node", "9");
                tool = ConnectOnSerialLine();
            }
            else
            {
                // "COM3 5 ." names ".,COM3": the pipe \\.\pipe\MivanexFusionPipeCOM3, a file of the working folder here.
                SerialLine();
                const string pipe = @"\\.\pipe\MivanexFusionPipeCOM3";
                // Any left-over link is removed first, or symlink fails. A missing one is fine, so
                // the result is ignored.
                unlink(pipe);
                Assert.Equal(0, symlink(ToolPort, pipe));
                cleanup.Add(() => unlink(pipe));
                controller = Standin("--serial", StandinPort, "--node", "5");
                tool = Start(null, "COM3", "5", ".");

                Assert.Equal("Server", tool.Text("comboBox_serialport"));
                Assert.Equal("115200", tool.Text("comboBox_baudrate"));
                Assert.Equal("123456ABC", tool.Text("bitStreamPartNumberValue"));
                Assert.Equal("100200", tool.Text("partNumberValue"));
                Assert.Equal("1.2.3.4", tool.Text("firmwareVerValue"));
            }
            tool.SelectFile(Mcs());
            // Unchecking Program leaves a Verify-only run.
            tool.On(() => tool.Field<CheckBox>("checkBox_SettingsProgram").Checked = program);
            Assert.Equal(program ? "Program and Verify" : "Verify", tool.Text("button_update"));

            tool.Click("ButtonUpdateClick");
            Wait(() => tool.Saw("Update successful|") || tool.Saw("Update Failed|"), 90, "the update to end");

            // The first box is always the confirmation, which the default answer accepts.
            Assert.Equal(new[] { "Update confirmation|" }, tool.Boxes.Take(1).Select(b => b.Substring(0, b.IndexOf('|') + 1)));
            Assert.Equal(program, tool.Saw("Update successful|"));
            Assert.Equal(!program, tool.Saw("Update Failed|Verification failed"));
            string log = controller.Log.ToString();
            Assert.Contains("Gold image loaded", log);
            // When programming succeeds, the field image line is the last line of the controller's
            // log.
            Assert.Equal(program, log.Trim().EndsWith("Field image loaded: bitstream part number 123456, " + (line == "ascii" ? "ASCII mode" : line == "pipe" ? "node 5" : "node 1")));
            Assert.Equal(!program, tool.Saw("|Verification failed"));
            Assert.Equal(program, log.Contains("Verify finished"));
            if (program)
                Assert.Equal(Padded(312, 512), Enumerable.Range(0, 512).Select(i => controller.Memory[(uint)(0x10000 + i)]));
            // A console start ends after the update; otherwise the form is back at Connect.
            Wait(() => line == "ascii" ? tool.Text("button_Connect") == "Connect" : tool.Ended, 30, "the form to reset");
        }

        /// <summary>
        /// symlink and unlink return 0 on success and -1 on error.
        /// </summary>
        [DllImport("libc")]
        static extern int symlink(string target, string linkpath);

        [DllImport("libc")]
        static extern int unlink(string path);

        [Fact]
        public void HelpAboutAndTheUsbSerialLink_OpenTheirDialogs()
        {
            Tool tool = Start(null);

            tool.Click("aboutToolStripMenuItem_Click");
            tool.Click("linkLabel1_Click");

            Assert.Equal(new[] { "About|Form_About", "How to decrease programming time with USB to Serial converter|Form_USBSerialConverterHelp" }, tool.Boxes);
        }

        [Fact]
        public void McsFile_OpenReadsTheTags_AndToMemoryBlockPadsRecordsIntoBlocks()
        {
            var file = new MCS_File();

            // Open returns a positive value on success and a negative code on failure (-1, -2
            // below).
            Assert.True(file.Open(Mcs()) > 0);
            Assert.Equal(new[] { "100200", "123456" }, file.PartNumbers);
            Assert.Equal(new uint[] { 1, 3, 0, 0 }, file.CurrentVersion);
            Assert.Equal(654321, int.Parse(file.GoldenBitStream));
            Assert.Equal(115200, file.MaxBaudRate);

            // 312 bytes: 19 records of 16 and one of 8, padded to 16, then to 32 records: four blocks of 128 bytes.
            Assert.Equal(0, file.ToMemoryBlock(128));
            // Blocks of 128 bytes step the address by 0x80.
            Assert.Equal(new uint[] { 0x10000, 0x10080, 0x10100, 0x10180 }, file.AddressArray);
            Assert.Equal(Padded(312, 512), file.DataArray.SelectMany(block => block));

            // 768 bytes, 48 records, in blocks of 512 bytes (32 records): padded to 64 records, no record left out.
            file = new MCS_File();
            file.Open(Mcs("", 768));
            // 768 bytes make 48 records, padded to 64, which is two blocks of 32 records at
            // 0x10000 and 0x10200.
            Assert.Equal(0, file.ToMemoryBlock(512));
            Assert.Equal(new uint[] { 0x10000, 0x10200 }, file.AddressArray);
            Assert.Equal(Padded(768, 1024), file.DataArray.SelectMany(block => block));
        }

        [Theory]
        [InlineData("PN=", "\r\n", -1)]
        [InlineData("FV=", "\r\n", -1)]
        [InlineData("SP=", "\r\n", -1)]
        [InlineData("SP=fast", "\r\n", -1)]   // a baud rate that does not parse counts as missing
        [InlineData("", "\n", -2)]            // the end-of-file record must end with CRLF
        public void McsFile_Open_RefusesAFileWithoutItsFieldsOrLineEndings(string spec, string eol, int code)
        {
            Assert.Equal(code, new MCS_File().Open(Mcs(spec, 312, eol)));
        }

        [Theory]
        [InlineData(ECONTROLLER.E_COMMON, "2.5.17.300")]   // input registers 2300..2307, four 32-bit values
        [InlineData(ECONTROLLER.E_MLC, "2.5.17.300")]      // holding 24: nibbles, byte, then word
        [InlineData(ECONTROLLER.E_FPHPLED, "2.5.17.300")]  // holding 240, packed as MLC
        [InlineData(ECONTROLLER.E_HPLED, "0.0.0.0")]       // no version registers
        public void Common_ReadSWEEPROMValue_UnpacksTheVersionOfEachController(ECONTROLLER type, string version)
        {
            Standin("--version", "2.5.17.300");

            Assert.Equal(version.Split('.').Select(uint.Parse), Common().ReadSWEEPROMValue(type));
        }

        [Fact]
        public void Common_DioFunctionFields_AreTwoBitFieldsOfTheHighWord()
        {
            Controller controller = Standin();
            controller.Registers[48] = 0x8324;   // DIO1..DIO5 = 0, 1, 2, 0, 3; bit 31 set
            controller.Registers[49] = 0x0001;   // termination resistor
            GALTEZA_Common_Modbus common = Common();

            // There is no DIO6, so it reads -1.
            Assert.Equal(new[] { 0, 1, 2, 0, 3, -1 }, new[] { 1, 2, 3, 4, 5, 6 }.Select(common.ReadDIOFuncRegValue));
            common.WriteDIOFuncRegValue(4, 2);
            // DIO4 is bits 6–7: writing 2 sets 0x80, turning 0x8324 into 0x83A4, and register 49
            // is unchanged.
            Assert.Equal(new ushort[] { 0x83A4, 0x0001 }, controller.Registers.Skip(48).Take(2));
        }

        [Theory]
        [InlineData(921600, 8, 921600)]
        [InlineData(250000, 0, 9600)]   // a rate not in the table is written as index 0
        public void Common_ModbusBaudrate_IsAnIndexInBits8To11(int rate, int index, int readBack)
        {
            Controller controller = Standin();
            GALTEZA_Common_Modbus common = Common();

            common.SetModbusBaudrate(rate);

            // For example, 921600 is written as 8 << 8 | 1 = 0x0801.
            Assert.Equal(index << 8 | 1, controller.Registers[245]);   // node address kept
            // Index 0 reads back as 9600.
            Assert.Equal(readBack, common.GetModbusBaudrate());
        }
    }
}
