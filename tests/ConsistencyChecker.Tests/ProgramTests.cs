using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ConsistencyChecker.Tests
{
    // Runs ConsistencyChecker's Main as its start command does (MONO_IOMAP=all, libkernel32.so beside the
    // exe, mapped by ConsistencyChecker.exe.config) on product folders made here, and records the text of
    // every message box it shows, closing each one from the test thread.
    public class ProgramTests : IDisposable
    {
        const string Success = "Mivanex FUSION® Console product consistency successfully completed.";
        const string Failed64 = "Mivanex FUSION® Server product 64-bit consistency failed.";
        const string Start64 = "Starting Mivanex FUSION® Server product 64-bit consistency check...";
        const string StartConfig = "Starting Mivanex FUSION® Server product config consistency check...";

        static readonly MethodInfo Main = Type.GetType("ConsistencyChecker.Program, ConsistencyChecker", true)
            .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly string Bin = Path.GetDirectoryName(typeof(ProgramTests).Assembly.Location);

        readonly string dir = Path.Combine(Path.GetTempPath(), "cc-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(dir, true);

        // Puts files under dir: "lib" a real shared library, "dep" one whose own dependency is missing
        // (a copy of libkernel32.so whose needed libc.so.6 is renamed libc.so.9), "text" a plain file.
        void Put(string kind, params string[] names)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(kind);
            if (kind != "text")
                bytes = File.ReadAllBytes(Path.Combine(Bin, "libkernel32.so"));
            if (kind == "dep")
            {
                int at = Encoding.GetEncoding(28591).GetString(bytes).IndexOf("libc.so.6\0", StringComparison.Ordinal);
                Assert.True(at >= 0);
                bytes[at + 8] = (byte)'9';
            }
            foreach (string name in names)
            {
                string path = Path.Combine(dir, name.Replace('\\', '/'));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, bytes);
            }
        }

        // Program.Main(path mode moreLogs successMessage allow126 notify126 allowErrors notifyErrors) on its
        // own thread; returns the texts of the boxes it showed, in order.
        List<string> Run(string mode, string moreLogs, string successMessage, string allow126 = "true",
            string notify126 = "false", string allowErrors = "false", string notifyErrors = "true")
        {
            Directory.CreateDirectory(dir);
            var args = new[] { dir, mode, moreLogs, successMessage, allow126, notify126, allowErrors, notifyErrors };
            var texts = new List<string>();
            var seen = new HashSet<Form>();
            Exception error = null;
            var thread = new Thread(() => { try { Main.Invoke(null, new object[] { args }); } catch (Exception e) { error = e; } });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            DateTime deadline = DateTime.Now.AddSeconds(60);
            while (!thread.Join(50))
            {
                Assert.True(DateTime.Now < deadline, "Main did not return: " + string.Join(" | ", texts));
                Form[] forms;
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                foreach (Form box in forms.Where(f => f.IsHandleCreated && f.Visible && seen.Add(f)))
                {
                    texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.BeginInvoke((Action)box.Close);
                }
            }
            Assert.Null(error);
            return texts;
        }

        string LoadFailed(string file, int code) => $"LoadLibrary failed ({dir}\\{file}): {code}";

        // Under mode "all" each failing block shows its own box and the later blocks still run; the
        // success box stays away because some blocks failed.
        [Fact]
        public void ProductCheck_AllModeReportsEachFailedBlockAndRunsTheRest()
        {
            Put("lib", @"x64\Log Subsystem.dll", @"x64\LSCMSDKJSON-RPCServer.dll");
            Put("text", "ServerConfig");
            Assert.Equal(new[]
            {
                "Starting Mivanex FUSION® Console product consistency check...",
                "Mivanex FUSION® Console product consistency failed.",
                "Starting Mivanex FUSION® SDK product consistency check...",
                "Mivanex FUSION® SDK product consistency failed.",
                "Starting Mivanex FUSION® Server product consistency check...",
                "Mivanex FUSION® Server product consistency failed.",
                Start64,
                StartConfig
            }, Run("all", "false", "true"));
        }

        // Each .dll is loaded through the kernel32 stand-in: a missing dependency (126) passes by
        // default, a file that is no library (193) fails the block with its per-file box.
        [Fact]
        public void LibraryCheck_LoadsEachDllAndFailsOnABadOne()
        {
            Put("dep", @"x64\Log Subsystem.dll");
            Put("text", @"x64\LSCMSDKJSON-RPCServer.dll");
            Assert.Equal(new[] { LoadFailed(@"x64\LSCMSDKJSON-RPCServer.dll", 193), Failed64 }, Run("server64", "true", "false"));
        }

        // The allow/notify rules for code 126 and for other codes, and moreLogs gating the per-file box.
        // Flags are "true" in any case, anything else is false.
        [Theory]
        [InlineData("dep", "true", "true", "false", "false", "true", 0, false)]
        [InlineData("dep", "true", "false", "false", "false", "true", 0, true)]
        [InlineData("dep", "true", "true", "true", "false", "true", 126, false)]
        [InlineData("dep", "true", "false", "TRUE", "false", "true", 126, true)]
        [InlineData("dep", "true", "true", "true", "false", "false", 0, false)]
        [InlineData("text", "true", "true", "true", "false", "true", 193, true)]
        [InlineData("text", "True", "false", "false", "true", "true", 193, false)]
        [InlineData("text", "true", "true", "false", "true", "no", 0, false)]
        [InlineData("text", "false", "true", "false", "false", "true", 0, true)]
        public void LibraryCheck_ErrorRules(string kind, string moreLogs, string allow126, string notify126,
            string allowErrors, string notifyErrors, int boxCode, bool fails)
        {
            Put(kind, @"x64\Log Subsystem.dll");
            Put("lib", @"x64\LSCMSDKJSON-RPCServer.dll");
            var expected = new List<string>();
            if (boxCode != 0) expected.Add(LoadFailed(@"x64\Log Subsystem.dll", boxCode));
            if (fails) expected.Add(Failed64);
            Assert.Equal(expected, Run("server64", moreLogs, "false", allow126, notify126, allowErrors, notifyErrors));
        }

        // A missing file fails its block before any library of that block is loaded (the first entry here
        // is no library, so loading it would add a LoadLibrary box).
        [Fact]
        public void MissingFile_FailsTheBlockWithoutLoadingItsLibraries()
        {
            Put("text", @"x64\Log Subsystem.dll");
            List<string> texts = Run("server64", "true", "false", "true", "true", "false", "true");
            Assert.Equal(2, texts.Count);
            Assert.StartsWith($"File does not exist ({dir}\\x64\\LSCMSDKJSON-RPCServer.dll): ", texts[0]);
            Assert.Equal(Failed64, texts[1]);
        }

        // Mode is matched after lower-casing; only .dll entries are loaded (the config entry is plain text
        // and passes); the success box comes only when asked and every block passed; an unknown mode
        // runs no block.
        [Theory]
        [InlineData("SERVERCONFIG", "true", StartConfig, Success)]
        [InlineData("serverconfig", "false")]
        [InlineData("server64", "true", Start64, Success)]
        [InlineData("unknown", "true", Success)]
        public void PassingBlocks_SuccessBoxOnlyWhenAsked(string mode, string successMessage, params string[] expected)
        {
            Put("text", "ServerConfig");
            Put("lib", @"x64\Log Subsystem.dll", @"x64\LSCMSDKJSON-RPCServer.dll");
            Assert.Equal(expected, Run(mode, "true", successMessage));
        }
    }
}
