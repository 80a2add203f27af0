/*
 * Checks that an installed file tree is complete. For each group chosen by the mode argument, it
 * confirms that every listed relative path exists under a base folder and then tries to load each
 * listed .dll, so that missing or unloadable native dependencies show up. Main copies up to eight
 * positional arguments into static fields before any check runs, because both helpers read those
 * fields directly instead of taking parameters. Each group is checked on its own: a failure clears
 * one shared success flag and shows an error box, and later groups still run. Results are reported
 * only through message boxes, and Main returns void.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ConsistencyChecker
{
    /// <summary>
    /// Static state serves a single pass. Main fills the configuration fields from the arguments
    /// and then calls CheckIfFilesExist and CheckIfLibrariesLoad once per selected group. Both
    /// helpers read strPath, bMoreLogs and the error flags directly, so changing a field after
    /// parsing would change every later check.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Groups the kernel32 imports. SetLastError = true makes the interop marshaller store the
        /// Win32 error code right after each call. That stored value is what
        /// Marshal.GetLastWin32Error later returns in CheckIfLibrariesLoad. Without the flag, the
        /// saved error would not reliably belong to the LoadLibrary call.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Maps a DLL into this process and runs its initialization entry point. It returns
            /// IntPtr.Zero when it fails. It also resolves the modules that the DLL imports, so a
            /// failure can come from a missing dependency even when the named file itself is
            /// present.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern IntPtr LoadLibrary(string dllToLoad);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

            /// <summary>
            /// Releases one reference taken by LoadLibrary. The module is unmapped once its
            /// reference count reaches zero, so each successful load in CheckIfLibrariesLoad is
            /// followed by exactly one call here.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool FreeLibrary(IntPtr hModule);
        }

        /// <summary>
        /// This is the Win32 error code that LoadLibrary reports when the module, or a module it
        /// imports, cannot be found. CheckIfLibrariesLoad compares the saved error against it for
        /// two separate decisions: whether the failure is announced, and whether the failure is
        /// tolerated.
        /// </summary>
        private static int ERROR_MOD_NOT_FOUND = 126;

        // Error configuration
        private static bool bAllowError126 = true;
        /// <summary>
        /// This flag and bAllowError126 treat error 126 apart from every other load failure.
        /// bAllowError126 (default true) lets a 126 failure pass without failing the group, and it
        /// matters only while bAllowErrors is false. This flag (default false) decides whether a
        /// 126 failure may produce a message box, and it matters only while bNotifyErrors is true.
        /// Neither flag has any effect on file-existence checks.
        /// </summary>
        private static bool bNotifyError126 = false;
        /// <summary>
        /// When true, no LoadLibrary failure can make CheckIfLibrariesLoad return false, whatever
        /// the error code. A group can then fail only because a listed file is missing. It is read
        /// only in the tolerance branch, so it never changes whether a failure is announced.
        /// </summary>
        private static bool bAllowErrors = false;
        /// <summary>
        /// Gates the per-library failure box. A box appears only when three things hold together:
        /// this flag is true, bMoreLogs is true, and either the error is not 126 or bNotifyError126
        /// is true. With all defaults and bMoreLogs false, no load failure is ever shown
        /// individually.
        /// </summary>
        private static bool bNotifyErrors = true;

        /// <summary>
        /// Selects which groups run. Main lowercases argument 2 before storing it, and the group
        /// tests compare against lowercase literals with exact equality. Any value other than the
        /// six listed ones runs no group at all, and the run still ends with bSuccess true.
        /// </summary>
        private static string strMode = "all";     // all, console, sdk, server, server64, serverconfig
        /// <summary>
        /// Base folder that is joined with a backslash in front of every listed entry. The default
        /// "." is relative, so File.Exists resolves it against the process's current directory, not
        /// against the folder that holds this executable.
        /// </summary>
        private static string strPath = ".";
        /// <summary>
        /// Diagnostics switch. When it is false, neither helper shows any box of its own, so a
        /// failing group reports only its single summary error, with no file name or error code.
        /// </summary>
        private static bool bMoreLogs = false;

        /// <summary>
        /// Returns true only when every entry, joined to strPath, names an existing file. It stops
        /// at the first missing entry, so at most one missing path is reported per call even when
        /// several are absent. An empty array returns true. Main relies on a false result here to
        /// skip loading the same group's libraries.
        /// </summary>
        private static bool CheckIfFilesExist(string[] astrFiles)
        {
            // Array order decides only which missing file gets reported: the first absent entry,
            // in declaration order, ends the scan.
            foreach(string strFile in astrFiles)
            {
                // Entries may contain their own subfolders. For example, strPath "." and entry
                // "x64\\Log Subsystem.dll" give ".\\x64\\Log Subsystem.dll". No normalization is
                // applied; the two parts are simply concatenated.
                string strPathFile = $"{strPath}\\{strFile}";
                // File.Exists returns false for directories and for files the caller has no
                // permission to see. An entry that names a folder therefore counts as missing,
                // just like an absent file.
                if (!System.IO.File.Exists(strPathFile))
                {
                    // Shown only when bMoreLogs is set. The box carries the full joined path and
                    // blocks until OK is pressed, and only then does the method return false.
                    if (bMoreLogs) MessageBox.Show($"File does not exist ({strPathFile}): {Marshal.GetLastWin32Error().ToString()}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Fails fast, so the remaining entries are not checked. Because Main joins the
                    // two checks with a short-circuit ||, this also means no library of the group
                    // gets loaded.
                    return false;
                }
            }
            // Reached only after every entry has been confirmed to exist, including entries that
            // are not libraries.
            return true;
        }

        /// <summary>
        /// Loads each entry ending in .dll from strPath and returns false at the first failure the
        /// error flags do not tolerate. Entries such as .exe, .xml, .txt and extensionless names
        /// are skipped. Loading runs each library's initialization code inside this process, and
        /// each loaded library is released before the next entry. Main calls this only after
        /// CheckIfFilesExist succeeded for the same array, so a failure here means the file exists
        /// but could not be loaded, for example because one of its own dependencies is missing.
        /// </summary>
        private static bool CheckIfLibrariesLoad(string[] astrFiles)
        {
            // An untolerated failure ends the loop at once. A tolerated failure falls through to
            // the next entry, so one run can pass over several libraries that could not be loaded.
            foreach (string strFile in astrFiles)
            {
                // Lowercasing makes the extension test case-insensitive, so "NAME.DLL" matches as
                // well. Placeholder entries like "_._", executables and the extensionless
                // "ServerConfig" never reach LoadLibrary.
                if (strFile.ToLower().EndsWith(".dll"))
                {
                    // Uses the same concatenation as CheckIfFilesExist, so the file loaded is
                    // exactly the file whose existence was just confirmed.
                    string strPathDLL = $"{strPath}\\{strFile}";
                    // Loads the library by the joined path. Its imported modules are still located
                    // through the normal DLL search, so a dependency missing from that search
                    // makes this call fail even though the named file itself exists.
                    IntPtr libHandle = NativeMethods.LoadLibrary(strPathDLL);
                    // The error code is saved straight after the call, before any message box or
                    // other call can replace it. The tolerance test below uses this saved value.
                    int iLastError = Marshal.GetLastWin32Error();
                    // IntPtr.Zero is LoadLibrary's only failure signal. Any other handle means the
                    // module and all of its imports loaded, and the code goes straight to the
                    // release step.
                    if (libHandle == IntPtr.Zero)
                    {
                        // Announcing and tolerating are decided independently. A failure can be
                        // shown yet allowed, or stay silent yet fail the group, depending on the
                        // flag combination.
                        if (bNotifyErrors)
                        {
                            // Hides 126 failures unless bNotifyError126 is set. With defaults, a
                            // 126 failure gives true || false, so the inner test fails and no box
                            // appears. Any other code passes this test, but the box still requires
                            // bMoreLogs.
                            if (bNotifyError126 || Marshal.GetLastWin32Error() != ERROR_MOD_NOT_FOUND)
                            {
                                // LoadLibrary failed notification
                                if (bMoreLogs) MessageBox.Show($"LoadLibrary failed ({strPathDLL}): {Marshal.GetLastWin32Error().ToString()}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        // Tolerance decision. With defaults (bAllowErrors false, bAllowError126
                        // true), error 126 is tolerated and the loop continues, while any other
                        // code returns false. Setting bAllowError126 false makes 126 fail too, and
                        // setting bAllowErrors true skips this block, so nothing fails.
                        if (!bAllowErrors)
                        {
                            // Returns false unless the failure is a 126 and 126 failures are
                            // allowed. Trace with bAllowError126 true: iLastError 126 gives false
                            // || false, so the loop continues. Trace with iLastError 2: the
                            // expression gives false || true, so the method returns false.
                            if(!bAllowError126 || iLastError !=  ERROR_MOD_NOT_FOUND)
                                return false;
                        }
                    }
                    // Releases the module before the next entry, so a later group or a repeated
                    // entry starts from a fresh load. It also runs after tolerated failures, and
                    // its return value is ignored.
                    NativeMethods.FreeLibrary(libHandle);
                }
            }
            // True means every .dll entry loaded or every failure was tolerated. An array without
            // .dll entries, such as the serverconfig list, always returns true.
            return true;
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string [] args)
        {
            // Starts true and is only ever cleared by a failing group. It is never set back, so
            // one failure anywhere suppresses the closing success box.
            bool bSuccess = true;
            // Controls the informational boxes: one "starting" box per selected group and the
            // closing success box. Error boxes are shown whatever this holds.
            bool bSuccessMessage = false;

            // Arguments are strictly positional. To set a later one, every earlier one must be
            // supplied. For example, passing bAllowErrors as argument 7 needs path, mode and
            // arguments 3 to 6 as well, or the values land in the wrong fields.
            if (args.Length >= 1)
            {
                // Argument 1 is taken as given and replaces "." as the base folder. The helpers
                // put a backslash between it and each entry.
                strPath = args[0];
            }
            // Argument 2 chooses the groups; without it, strMode stays "all" and every group runs.
            if(args.Length >= 2)
            {
                // Lowercased so that "SDK" and "sdk" select the same group. The tests below
                // compare only against lowercase literals.
                strMode = args[1].ToLower();
            }
            // Argument 3 enables the per-file and per-library diagnostic boxes inside the helpers.
            if (args.Length >= 3)
            {
                // Every boolean argument follows the same rule: it is true only for the text
                // "true" in any letter case. "1", "yes" or a misspelling all read as false, and no
                // error is shown.
                bMoreLogs = args[2].ToLower().Equals("true");
            }
            if (args.Length >= 4)
            {
                // Argument 4 enables the "starting" box before each group and the success box at
                // the end. Each of these boxes waits for OK.
                bSuccessMessage = args[3].ToLower().Equals("true");
            }
            if (args.Length >= 5)
            {
                // Because this field defaults to true, passing any value other than "true" turns
                // 126 tolerance off. A library whose dependency cannot be found then fails its
                // group.
                bAllowError126 = args[4].ToLower().Equals("true");
            }
            if (args.Length >= 6)
            {
                // Argument 6 only decides whether a 126 failure may be announced; it never changes
                // a group's result.
                bNotifyError126 = args[5].ToLower().Equals("true");
            }
            if (args.Length >= 7)
            {
                // When argument 7 is "true", load failures of any code are tolerated. This
                // overrides bAllowError126 for the pass/fail decision.
                bAllowErrors = args[6].ToLower().Equals("true");
            }
            if (args.Length >= 8)
            {
                // Defaults to true, so only an explicit non-"true" value silences load-failure
                // boxes. Even when this is true, those boxes also require bMoreLogs.
                bNotifyErrors = args[7].ToLower().Equals("true");
            }


            // Each group is tested with its own if instead of an else-if chain. "all" therefore
            // runs all five groups in this order (console, sdk, server, server64, serverconfig),
            // and a failure in one does not prevent the next.
            if (strMode.Equals("all") || strMode.Equals("console"))
            {
                // This box is modal and appears before the check begins, so a run with argument 4
                // set waits here until someone presses OK.
                if (bSuccessMessage) MessageBox.Show("Starting Mivanex FUSION® Console product consistency check...", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Paths are relative to strPath. Names containing spaces need no quoting, because
                // each is passed as a single string to File.Exists and LoadLibrary.
                string[] astrFile = new string[]
                    {
                        "MivanexFusionConsole.exe",
                        "BCGSuite3130u142.dll",
                        "Log Subsystem.dll",
                        "modbus_2019.dll",
                        "GaltezaControllers.xml",
                        "WELRIVIK Controllers Update Tool.exe"
                    };
                // Because the || short-circuits, libraries are loaded only when all files exist. A
                // missing file and an untolerated load failure lead to the same summary box and
                // cannot be told apart unless bMoreLogs is on.
                if (!CheckIfFilesExist(astrFile) || !CheckIfLibrariesLoad(astrFile))
                {
                    // Marks the whole run as failed, but checking continues with the remaining
                    // selected groups.
                    bSuccess = false;
                    // Shown regardless of bSuccessMessage and bMoreLogs, so each failing group
                    // always produces at least this box.
                    MessageBox.Show("Mivanex FUSION® Console product consistency failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The SDK group has by far the longest list. Most of its entries are data, source or
            // package files that are only checked for existence.
            if (strMode.Equals("all") || strMode.Equals("sdk"))
            {
                // Same optional "starting" box as the other groups, controlled by argument 4.
                if (bSuccessMessage) MessageBox.Show("Starting Mivanex FUSION® SDK product consistency check...", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The list mixes binaries, sources, package contents, "_._" placeholders and
                // license texts, and all of them must exist. Every .dll entry, including the
                // package assemblies under several framework folders, is passed to LoadLibrary as
                // well.
                string[] astrFile = new string[]
                    {
                        "WELRIVIK.ico",
                        "Evvovia.ico",
                        "jsondemo_mfc.bat",
                        "Multifunction Controller Demo.postman_collection.json",
                        "LSCM SDK JSON-RPC Demo.postman_environment.json",
                        "MAN-350014C Mivanex® FUSION Controller Software Development Manual.pdf",
                        "Mivanex Fusion SDK C# Test Example\\optemfusion.sln",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\.signature.p7s",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\LICENSE.md",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\Newtonsoft.Json.13.0.3.nupkg",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\packageIcon.png",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\README.md",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\net20\\Newtonsoft.Json.dll",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\net20\\Newtonsoft.Json.xml",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\net35\\Newtonsoft.Json.dll",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\net35\\Newtonsoft.Json.xml",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\net40\\Newtonsoft.Json.dll",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\net40\\Newtonsoft.Json.xml",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\net45\\Newtonsoft.Json.dll",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\net45\\Newtonsoft.Json.xml",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\net6.0\\Newtonsoft.Json.dll",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\net6.0\\Newtonsoft.Json.xml",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\netstandard1.0\\Newtonsoft.Json.dll",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\netstandard1.0\\Newtonsoft.Json.xml",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\netstandard1.3\\Newtonsoft.Json.dll",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\netstandard1.3\\Newtonsoft.Json.xml",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\netstandard2.0\\Newtonsoft.Json.dll",
                        "Mivanex Fusion SDK C# Test Example\\packages\\Newtonsoft.Json.13.0.3\\lib\\netstandard2.0\\Newtonsoft.Json.xml",
                        "Mivanex Fusion SDK C# Test Example\\packages\\RestSharp.106.11.4\\.signature.p7s",
                        "Mivanex Fusion SDK C# Test Example\\packages\\RestSharp.106.11.4\\RestSharp.106.11.4.nupkg",
                        "Mivanex Fusion SDK C# Test Example\\packages\\RestSharp.106.11.4\\restsharp.png",
                        "Mivanex Fusion SDK C# Test Example\\packages\\RestSharp.106.11.4\\lib\\net452\\RestSharp.dll",
                        "Mivanex Fusion SDK C# Test Example\\packages\\RestSharp.106.11.4\\lib\\net452\\RestSharp.xml",
                        "Mivanex Fusion SDK C# Test Example\\packages\\RestSharp.106.11.4\\lib\\netstandard2.0\\RestSharp.dll",
                        "Mivanex Fusion SDK C# Test Example\\packages\\RestSharp.106.11.4\\lib\\netstandard2.0\\RestSharp.xml",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\bin\\Release\\evlelix.exe",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\bin\\Release\\Newtonsoft.Json.dll",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\bin\\Release\\RestSharp.dll",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\bin\\Release\\Newtonsoft.Json.xml",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\bin\\Release\\RestSharp.xml",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\Properties\\AssemblyInfo.cs",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\Properties\\Resources.Designer.cs",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\Properties\\Resources.resx",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\Properties\\Settings.Designer.cs",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\Properties\\Settings.settings",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\App.config",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\packages.config",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\MainPanel.cs",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\MainPanel.Designer.cs",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\otpemfusion_app_test_example.cs",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\MainPanel.resx",
                        "Mivanex Fusion SDK C# Test Example\\evlelix\\evlelix.csproj",
                        "Mivanex Fusion SDK C# Test Example\\ralmerix\\bin\\Release\\ralmerix.exe",
                        "Mivanex Fusion SDK C# Test Example\\ralmerix\\bin\\Release\\Newtonsoft.Json.dll",
                        "Mivanex Fusion SDK C# Test Example\\ralmerix\\bin\\Release\\RestSharp.dll",
                        "Mivanex Fusion SDK C# Test Example\\ralmerix\\bin\\Release\\Newtonsoft.Json.xml",
                        "Mivanex Fusion SDK C# Test Example\\ralmerix\\bin\\Release\\RestSharp.xml",
                        "Mivanex Fusion SDK C# Test Example\\ralmerix\\Properties\\AssemblyInfo.cs",
                        "Mivanex Fusion SDK C# Test Example\\ralmerix\\App.config",
                        "Mivanex Fusion SDK C# Test Example\\ralmerix\\packages.config",
                        "Mivanex Fusion SDK C# Test Example\\ralmerix\\ralmerix.cs",
                        "Mivanex Fusion SDK C# Test Example\\ralmerix\\ralmerix.csproj",
                        "Mivanex Fusion SDK C++ Test Example\\MivanexFusion.sln",
                        "Mivanex Fusion SDK C++ Test Example\\Bin\\Win32\\Release\\JsonRpcLib.lib",
                        "Mivanex Fusion SDK C++ Test Example\\Bin\\Win32\\Release\\JsonRpcLibTest.exe",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\framework.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\JsonRpcLib.cpp",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\JsonRpcLib.vcxproj",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\pch.cpp",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\pch.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\JsonRpcLib.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\client.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\compat.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\dispatcher.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\fault.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\formathandler.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\formatteddata.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\integer_seq.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\json.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\jsonformathandler.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\jsonformatteddata.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\jsonreader.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\jsonwriter.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\reader.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\request.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\response.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\server.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\util.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\value.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\jsonrpc-lean\\writer.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\allocators.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\cursorstreamwrapper.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\document.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\encodedstream.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\encodings.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\filereadstream.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\filewritestream.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\fwd.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\istreamwrapper.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\memorybuffer.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\memorystream.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\ostreamwrapper.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\pointer.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\prettywriter.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\rapidjson.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\reader.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\schema.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\stream.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\stringbuffer.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\writer.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\error\\en.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\error\\error.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\biginteger.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\diyfp.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\dtoa.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\ieee754.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\itoa.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\meta.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\pow10.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\regex.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\stack.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\strfunc.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\strtod.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\internal\\swap.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\msinttypes\\inttypes.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\include\\rapidjson\\msinttypes\\stdint.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\WinHTTPWrapper\\WinHttpWrapper.cpp",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\WinHTTPWrapper\\WinHttpWrapper.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\WinHTTPWrapper\\WinVersion.cpp",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLib\\WinHTTPWrapper\\WinVersion.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLibTest\\framework.h",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLibTest\\JsonRpcLib.cpp",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLibTest\\JsonRpcLib.vcxproj",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLibTest\\JsonRpcLibTest.cpp",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLibTest\\JsonRpcLibTest.vcxproj",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLibTest\\pch.cpp",
                        "Mivanex Fusion SDK C++ Test Example\\JsonRpcLibTest\\pch.h",
                        "JSONServerDemo\\JSONServerDemo.sln",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\.signature.p7s",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\Icon.png",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\LICENSE.TXT",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\Microsoft.Bcl.AsyncInterfaces.5.0.0.nupkg",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\THIRD-PARTY-NOTICES.TXT",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\useSharedDesignerContext.txt",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\version.txt",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\lib\\net461\\Microsoft.Bcl.AsyncInterfaces.dll",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\lib\\net461\\Microsoft.Bcl.AsyncInterfaces.xml",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\lib\\netstandard2.0\\Microsoft.Bcl.AsyncInterfaces.dll",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\lib\\netstandard2.0\\Microsoft.Bcl.AsyncInterfaces.xml",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\lib\\netstandard2.1\\Microsoft.Bcl.AsyncInterfaces.dll",
                        "JSONServerDemo\\packages\\Microsoft.Bcl.AsyncInterfaces.5.0.0\\lib\\netstandard2.1\\Microsoft.Bcl.AsyncInterfaces.xml",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\.signature.p7s",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\LICENSE.md",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\Newtonsoft.Json.13.0.2.nupkg",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\packageIcon.png",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\README.md",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\net20\\Newtonsoft.Json.dll",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\net20\\Newtonsoft.Json.xml",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\net35\\Newtonsoft.Json.dll",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\net35\\Newtonsoft.Json.xml",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\net40\\Newtonsoft.Json.dll",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\net40\\Newtonsoft.Json.xml",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\net45\\Newtonsoft.Json.dll",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\net45\\Newtonsoft.Json.xml",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\net6.0\\Newtonsoft.Json.dll",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\net6.0\\Newtonsoft.Json.xml",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\netstandard1.0\\Newtonsoft.Json.dll",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\netstandard1.0\\Newtonsoft.Json.xml",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\netstandard1.3\\Newtonsoft.Json.dll",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\netstandard1.3\\Newtonsoft.Json.xml",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\netstandard2.0\\Newtonsoft.Json.dll",
                        "JSONServerDemo\\packages\\Newtonsoft.Json.13.0.2\\lib\\netstandard2.0\\Newtonsoft.Json.xml",
                        "JSONServerDemo\\packages\\RestSharp.108.0.3\\.signature.p7s",
                        "JSONServerDemo\\packages\\RestSharp.108.0.3\\RestSharp.108.0.3.nupkg",
                        "JSONServerDemo\\packages\\RestSharp.108.0.3\\restsharp.png",
                        "JSONServerDemo\\packages\\RestSharp.108.0.3\\lib\\net5.0\\RestSharp.dll",
                        "JSONServerDemo\\packages\\RestSharp.108.0.3\\lib\\net5.0\\RestSharp.xml",
                        "JSONServerDemo\\packages\\RestSharp.108.0.3\\lib\\net6.0\\RestSharp.dll",
                        "JSONServerDemo\\packages\\RestSharp.108.0.3\\lib\\net6.0\\RestSharp.xml",
                        "JSONServerDemo\\packages\\RestSharp.108.0.3\\lib\\netstandard2.0\\RestSharp.dll",
                        "JSONServerDemo\\packages\\RestSharp.108.0.3\\lib\\netstandard2.0\\RestSharp.xml",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\.signature.p7s",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\LICENSE.TXT",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\System.Buffers.4.5.1.nupkg",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\THIRD-PARTY-NOTICES.TXT",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\useSharedDesignerContext.txt",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\version.txt",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\lib\\net461\\System.Buffers.dll",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\lib\\net461\\System.Buffers.xml",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\lib\\netcoreapp2.0\\_._",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\lib\\netstandard1.1\\System.Buffers.dll",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\lib\\netstandard1.1\\System.Buffers.xml",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\lib\\netstandard2.0\\System.Buffers.dll",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\lib\\netstandard2.0\\System.Buffers.xml",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\lib\\uap10.0.16299\\_._",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\ref\\net45\\System.Buffers.dll",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\ref\\net45\\System.Buffers.xml",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\ref\\netcoreapp2.0\\_._",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\ref\\netstandard1.1\\System.Buffers.dll",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\ref\\netstandard1.1\\System.Buffers.xml",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\ref\\netstandard2.0\\System.Buffers.dll",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\ref\\netstandard2.0\\System.Buffers.xml",
                        "JSONServerDemo\\packages\\System.Buffers.4.5.1\\ref\\uap10.0.16299\\_._",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\.signature.p7s",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\LICENSE.TXT",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\System.Memory.4.5.4.nupkg",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\THIRD-PARTY-NOTICES.TXT",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\useSharedDesignerContext.txt",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\version.txt",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\lib\\net461\\System.Memory.dll",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\lib\\net461\\System.Memory.xml",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\lib\\netcoreapp2.1\\_._",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\lib\\netstandard1.1\\System.Memory.dll",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\lib\\netstandard1.1\\System.Memory.xml",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\lib\\netstandard2.0\\System.Memory.dll",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\lib\\netstandard2.0\\System.Memory.xml",
                        "JSONServerDemo\\packages\\System.Memory.4.5.4\\ref\\netcoreapp2.1\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\.signature.p7s",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\LICENSE.TXT",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\System.Numerics.Vectors.4.5.0.nupkg",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\THIRD-PARTY-NOTICES.TXT",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\useSharedDesignerContext.txt",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\version.txt",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\MonoAndroid10\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\MonoTouch10\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\net46\\System.Numerics.Vectors.dll",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\net46\\System.Numerics.Vectors.xml",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\netcoreapp2.0\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\netstandard1.0\\System.Numerics.Vectors.dll",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\netstandard1.0\\System.Numerics.Vectors.xml",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\netstandard2.0\\System.Numerics.Vectors.dll",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\netstandard2.0\\System.Numerics.Vectors.xml",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\portable-net45+win8+wp8+wpa81\\System.Numerics.Vectors.dll",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\portable-net45+win8+wp8+wpa81\\System.Numerics.Vectors.xml",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\uap10.0.16299\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\xamarinios10\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\xamarinmac20\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\xamarintvos10\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\lib\\xamarinwatchos10\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\MonoAndroid10\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\MonoTouch10\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\net45\\System.Numerics.Vectors.dll",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\net45\\System.Numerics.Vectors.xml",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\net46\\System.Numerics.Vectors.dll",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\net46\\System.Numerics.Vectors.xml",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\netcoreapp2.0\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\netstandard1.0\\System.Numerics.Vectors.dll",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\netstandard1.0\\System.Numerics.Vectors.xml",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\netstandard2.0\\System.Numerics.Vectors.dll",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\netstandard2.0\\System.Numerics.Vectors.xml",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\uap10.0.16299\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\xamarinios10\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\xamarinmac20\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\xamarintvos10\\_._",
                        "JSONServerDemo\\packages\\System.Numerics.Vectors.4.5.0\\ref\\xamarinwatchos10\\_._",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\.signature.p7s",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\Icon.png",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\LICENSE.TXT",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\System.Runtime.CompilerServices.Unsafe.5.0.0.nupkg",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\THIRD-PARTY-NOTICES.TXT",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\useSharedDesignerContext.txt",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\version.txt",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\lib\\net45\\System.Runtime.CompilerServices.Unsafe.dll",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\lib\\net45\\System.Runtime.CompilerServices.Unsafe.xml",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\lib\\netcoreapp2.0\\System.Runtime.CompilerServices.Unsafe.dll",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\lib\\netcoreapp2.0\\System.Runtime.CompilerServices.Unsafe.xml",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\lib\\netstandard1.0\\System.Runtime.CompilerServices.Unsafe.dll",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\lib\\netstandard1.0\\System.Runtime.CompilerServices.Unsafe.xml",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\lib\\netstandard2.0\\System.Runtime.CompilerServices.Unsafe.dll",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\lib\\netstandard2.0\\System.Runtime.CompilerServices.Unsafe.xml",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\ref\\net461\\System.Runtime.CompilerServices.Unsafe.dll",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\ref\\net461\\System.Runtime.CompilerServices.Unsafe.xml",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\ref\\netstandard1.0\\System.Runtime.CompilerServices.Unsafe.dll",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\ref\\netstandard1.0\\System.Runtime.CompilerServices.Unsafe.xml",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\ref\\netstandard2.0\\System.Runtime.CompilerServices.Unsafe.dll",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\ref\\netstandard2.0\\System.Runtime.CompilerServices.Unsafe.xml",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\ref\\netstandard2.1\\System.Runtime.CompilerServices.Unsafe.dll",
                        "JSONServerDemo\\packages\\System.Runtime.CompilerServices.Unsafe.5.0.0\\ref\\netstandard2.1\\System.Runtime.CompilerServices.Unsafe.xml",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\.signature.p7s",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\Icon.png",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\LICENSE.TXT",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\System.Text.Encodings.Web.5.0.0.nupkg",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\THIRD-PARTY-NOTICES.TXT",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\useSharedDesignerContext.txt",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\version.txt",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\lib\\net461\\System.Text.Encodings.Web.dll",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\lib\\net461\\System.Text.Encodings.Web.xml",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\lib\\netcoreapp3.0\\System.Text.Encodings.Web.dll",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\lib\\netcoreapp3.0\\System.Text.Encodings.Web.xml",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\lib\\netstandard1.0\\System.Text.Encodings.Web.dll",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\lib\\netstandard1.0\\System.Text.Encodings.Web.xml",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\lib\\netstandard2.0\\System.Text.Encodings.Web.dll",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\lib\\netstandard2.0\\System.Text.Encodings.Web.xml",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\lib\\netstandard2.1\\System.Text.Encodings.Web.dll",
                        "JSONServerDemo\\packages\\System.Text.Encodings.Web.5.0.0\\lib\\netstandard2.1\\System.Text.Encodings.Web.xml",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\.signature.p7s",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\Icon.png",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\LICENSE.TXT",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\System.Text.Json.5.0.1.nupkg",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\THIRD-PARTY-NOTICES.TXT",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\useSharedDesignerContext.txt",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\version.txt",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\lib\\net461\\System.Text.Json.dll",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\lib\\net461\\System.Text.Json.xml",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\lib\\netcoreapp3.0\\System.Text.Json.dll",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\lib\\netcoreapp3.0\\System.Text.Json.xml",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\lib\\netstandard2.0\\System.Text.Json.dll",
                        "JSONServerDemo\\packages\\System.Text.Json.5.0.1\\lib\\netstandard2.0\\System.Text.Json.xml",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\.signature.p7s",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\LICENSE.TXT",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\System.Threading.Tasks.Extensions.4.5.4.nupkg",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\THIRD-PARTY-NOTICES.TXT",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\useSharedDesignerContext.txt",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\version.txt",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\MonoAndroid10\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\MonoTouch10\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\net461\\System.Threading.Tasks.Extensions.dll",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\net461\\System.Threading.Tasks.Extensions.xml",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\netcoreapp2.1\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\netstandard1.0\\System.Threading.Tasks.Extensions.dll",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\netstandard1.0\\System.Threading.Tasks.Extensions.xml",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\netstandard2.0\\System.Threading.Tasks.Extensions.dll",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\netstandard2.0\\System.Threading.Tasks.Extensions.xml",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\portable-net45+win8+wp8+wpa81\\System.Threading.Tasks.Extensions.dll",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\portable-net45+win8+wp8+wpa81\\System.Threading.Tasks.Extensions.xml",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\xamarinios10\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\xamarinmac20\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\xamarintvos10\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\lib\\xamarinwatchos10\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\ref\\MonoAndroid10\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\ref\\MonoTouch10\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\ref\\netcoreapp2.1\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\ref\\xamarinios10\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\ref\\xamarinmac20\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\ref\\xamarintvos10\\_._",
                        "JSONServerDemo\\packages\\System.Threading.Tasks.Extensions.4.5.4\\ref\\xamarinwatchos10\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\.signature.p7s",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\LICENSE.TXT",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\System.ValueTuple.4.5.0.nupkg",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\THIRD-PARTY-NOTICES.TXT",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\useSharedDesignerContext.txt",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\version.txt",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\MonoAndroid10\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\MonoTouch10\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\net461\\System.ValueTuple.dll",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\net461\\System.ValueTuple.xml",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\net47\\System.ValueTuple.dll",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\net47\\System.ValueTuple.xml",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\netcoreapp2.0\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\netstandard1.0\\System.ValueTuple.dll",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\netstandard1.0\\System.ValueTuple.xml",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\netstandard2.0\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\portable-net40+sl4+win8+wp8\\System.ValueTuple.dll",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\portable-net40+sl4+win8+wp8\\System.ValueTuple.xml",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\uap10.0.16299\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\xamarinios10\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\xamarinmac20\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\xamarintvos10\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\lib\\xamarinwatchos10\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\MonoAndroid10\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\MonoTouch10\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\net461\\System.ValueTuple.dll",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\net47\\System.ValueTuple.dll",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\netcoreapp2.0\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\netstandard2.0\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\portable-net40+sl4+win8+wp8\\System.ValueTuple.dll",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\uap10.0.16299\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\xamarinios10\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\xamarinmac20\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\xamarintvos10\\_._",
                        "JSONServerDemo\\packages\\System.ValueTuple.4.5.0\\ref\\xamarinwatchos10\\_._",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\JSONServerDemo.exe",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\JSONServerDemo.exe.config",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\Microsoft.Bcl.AsyncInterfaces.dll",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\Newtonsoft.Json.dll",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\RestSharp.dll",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\System.Buffers.dll",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\System.Memory.dll",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\System.Numerics.Vectors.dll",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\System.Runtime.CompilerServices.Unsafe.dll",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\System.Text.Encodings.Web.dll",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\System.Text.Json.dll",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\System.Threading.Tasks.Extensions.dll",
                        "JSONServerDemo\\JSONServerDemo\\bin\\Release\\System.ValueTuple.dll",
                        "JSONServerDemo\\JSONServerDemo\\Properties\\AssemblyInfo.cs",
                        "JSONServerDemo\\JSONServerDemo\\Properties\\Resources.Designer.cs",
                        "JSONServerDemo\\JSONServerDemo\\Properties\\Resources.resx",
                        "JSONServerDemo\\JSONServerDemo\\Properties\\Settings.Designer.cs",
                        "JSONServerDemo\\JSONServerDemo\\Properties\\Settings.settings",
                        "JSONServerDemo\\JSONServerDemo\\App.config",
                        "JSONServerDemo\\JSONServerDemo\\packages.config",
                        "JSONServerDemo\\JSONServerDemo\\Form1.cs",
                        "JSONServerDemo\\JSONServerDemo\\Form1.Designer.cs",
                        "JSONServerDemo\\JSONServerDemo\\Program.cs",
                        "JSONServerDemo\\JSONServerDemo\\Form1.resx",
                        "JSONServerDemo\\JSONServerDemo\\JSONServerDemo.csproj",
                        "JSONServerDemo\\Example\\DemoExample.xml",
                        "legal\\InnoSetup 5.5.4\\license.txt",
                        "legal\\curl 7.65.1\\copyright",
                        "legal\\jsonrpc-lean 534a9cd\\LICENSE.txt",
                        "legal\\rapidjson 1.1.0\\license.txt",
                        "legal\\TinyXML 2.6.2\\license.txt",
                        "legal\\libmodbus\\COPYING.LESSER",
                        "legal\\NModBus4\\LICENSE.txt",
                        "legal\\RestSharp.106.11.4\\LICENSE.txt",
                        "legal\\Newtonsoft.Json.12.0.3\\LICENSE.txt"
                    };
                // Same two-step check as the console group. With hundreds of entries, the first
                // missing file ends the existence scan early, so no library of this group is
                // loaded and only that one path, if any, is named.
                if (!CheckIfFilesExist(astrFile) || !CheckIfLibrariesLoad(astrFile))
                {
                    // Clears the shared flag; the server, server64 and serverconfig groups still
                    // run under "all".
                    bSuccess = false;
                    // The group's summary error, shown whenever either check failed.
                    MessageBox.Show("Mivanex FUSION® SDK product consistency failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The server group consists mostly of libraries that are loaded, plus configuration,
            // batch, icon and license files that are checked for existence only.
            if (strMode.Equals("all") || strMode.Equals("server"))
            {
                // Optional "starting" box, controlled by argument 4.
                if (bSuccessMessage) MessageBox.Show("Starting Mivanex FUSION® Server product consistency check...", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Some entries also appear in other groups: "Log Subsystem.dll" is in the console
                // list, and the legal files and the icon are in the SDK list. Under "all", such
                // entries are checked, and their DLLs loaded, once per group.
                string[] astrFile = new string[]
                    {
                        "ftd2xx.dll",
                        "RF25x.dll",
                        "LSCMSDKService.exe",
                        "LSCMSDKSystem.dll",
                        "Config.xml",
                        "CommunicationDll.dll",
                        "ClientDll.dll",
                        "LSCMSDKVersion.dll",
                        "LSCMSDKMonitorClientSubsystem.dll",
                        "WELRIVIK.ico",
                        "modbus.dll",
                        "PFABUS.dll",
                        "ServerConfigEdit.bat",
                        "ServerConfig.dll",
                        "Log Subsystem.dll",
                        "IRLCDriver.dll",
                        "legal\\InnoSetup 5.5.4\\license.txt",
                        "legal\\curl 7.65.1\\copyright",
                        "legal\\jsonrpc-lean 534a9cd\\LICENSE.txt",
                        "legal\\rapidjson 1.1.0\\license.txt",
                        "legal\\TinyXML 2.6.2\\license.txt",
                        "legal\\libmodbus\\COPYING.LESSER",
                        "legal\\NModBus4\\LICENSE.txt",
                        "legal\\RestSharp.106.11.4\\LICENSE.txt",
                        "legal\\Newtonsoft.Json.12.0.3\\LICENSE.txt"
                    };
                // The existence scan runs first, and only then the loads. With default flags, a
                // library that fails with code 126 is passed over, while any other code fails the
                // group.
                if (!CheckIfFilesExist(astrFile) || !CheckIfLibrariesLoad(astrFile))
                {
                    // The failure is recorded in the shared flag without stopping the later
                    // groups.
                    bSuccess = false;
                    // Summary error for this group, shown unconditionally on failure.
                    MessageBox.Show("Mivanex FUSION® Server product consistency failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // Checks the 64-bit libraries under the x64 subfolder. A process can load only DLLs
            // that match its own bitness, so the loads in this group succeed only when this
            // checker itself runs as a 64-bit process.
            if (strMode.Equals("all") || strMode.Equals("server64"))
            {
                // Optional "starting" box, controlled by argument 4.
                if (bSuccessMessage) MessageBox.Show("Starting Mivanex FUSION® Server product 64-bit consistency check...", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The verbatim strings (@) keep a single backslash, which matches the doubled
                // escapes used in the other lists.
                string[] astrFile = new string[]
                    {
                        @"x64\Log Subsystem.dll",
                        @"x64\LSCMSDKJSON-RPCServer.dll"
                    };
                // Both entries end in .dll, so once they exist, each one is also loaded.
                if (!CheckIfFilesExist(astrFile) || !CheckIfLibrariesLoad(astrFile))
                {
                    // Records the failure; the serverconfig group still runs afterwards under
                    // "all".
                    bSuccess = false;
                    // Summary error for the 64-bit group.
                    MessageBox.Show("Mivanex FUSION® Server product 64-bit consistency failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The last group checks one entry that has no extension, so only its existence
            // matters. File.Exists requires it to be a file; a folder with that name would count
            // as missing.
            if (strMode.Equals("all") || strMode.Equals("serverconfig"))
            {
                // Optional "starting" box, controlled by argument 4.
                if (bSuccessMessage) MessageBox.Show("Starting Mivanex FUSION® Server product config consistency check...", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // A single-entry list. CheckIfFilesExist reports it by its joined path when
                // bMoreLogs is set.
                string[] astrFile = new string[]
                    {
                        "ServerConfig"
                    };
                // CheckIfLibrariesLoad finds no .dll entry here and returns true, so the outcome
                // rests on CheckIfFilesExist alone.
                if (!CheckIfFilesExist(astrFile) || !CheckIfLibrariesLoad(astrFile))
                {
                    // Clears the shared flag, which suppresses the closing success box.
                    bSuccess = false;
                    // Summary error for the config group.
                    MessageBox.Show("Mivanex FUSION® Server product config consistency failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }


            // Reached after all selected groups have run. The box appears only when argument 4 was
            // "true" and no group failed. If strMode matched no group, bSuccess is still true, so
            // this box appears even though nothing was checked.
            if (bSuccessMessage && bSuccess) MessageBox.Show("Mivanex FUSION® Console product consistency successfully completed.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
