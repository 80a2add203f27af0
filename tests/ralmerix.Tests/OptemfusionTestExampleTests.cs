using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

namespace ralmerix.Tests
{
    public class OptemfusionTestExampleTests
    {
        const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic;
        /// <summary>
        /// optemfusion_test_example is reached by name through another type in its assembly, so a
        /// rename leaves Example null.
        /// </summary>
        static readonly Type Example = typeof(MivanexFusion_Demo).Assembly.GetType("ralmerix.optemfusion_test_example");

        // The calls the sequence makes, as the stand-in logs them.
        const string Calls = @"System.ISystem.GetStatus {}
PFABUSMotor1.IMotion.Home {""i32ControllerIndex"":0}
PFABUSLED1.IIlluminate.SetProperty {""i32LEDEnable"":1,""i32ControllerIndex"":0}
PFABUSLED2.IIlluminate.SetProperty {""i32LEDEnable"":1,""i32ControllerIndex"":0}
PFABUSLED1.IIlluminate.SetProperty {""floatCurrentDimmingPrcnt"":50.0,""i32ControllerIndex"":0}
PFABUSLED2.IIlluminate.SetProperty {""floatCurrentDimmingPrcnt"":50.0,""i32ControllerIndex"":0}
PFABUSMotor1.IMotion.MoveDistanceUm {""floatDistanceUm"":-300.5,""i32ControllerIndex"":0}
PFABUSMotor1.IMotion.GetProperty {""u32MotionStatus"":null,""i32ControllerIndex"":0}
PFABUSLED1.IIlluminate.SetProperty {""floatCurrentDimmingPrcnt"":100.0,""i32ControllerIndex"":0}
PFABUSLED2.IIlluminate.SetProperty {""floatCurrentDimmingPrcnt"":100.0,""i32ControllerIndex"":0}
PFABUSMotor1.IMotion.Home {""i32ControllerIndex"":0}
PFABUSLED1.IIlluminate.SetProperty {""floatCurrentDimmingPrcnt"":25.0,""i32ControllerIndex"":0}
PFABUSLED2.IIlluminate.SetProperty {""floatCurrentDimmingPrcnt"":25.0,""i32ControllerIndex"":0}
PFABUSMotor1.IMotion.MoveDistanceUm {""floatDistanceUm"":300.5,""i32ControllerIndex"":0}
PFABUSMotor1.IMotion.GetProperty {""u32MotionStatus"":null,""i32ControllerIndex"":0}
PFABUSLED1.IIlluminate.SetProperty {""floatCurrentDimmingPrcnt"":0.0,""i32ControllerIndex"":0}
PFABUSLED2.IIlluminate.SetProperty {""floatCurrentDimmingPrcnt"":0.0,""i32ControllerIndex"":0}
PFABUSMotor1.IMotion.Home {""i32ControllerIndex"":0}
PFABUSLED1.IIlluminate.SetProperty {""i32LEDEnable"":0,""i32ControllerIndex"":0}
PFABUSLED2.IIlluminate.SetProperty {""i32LEDEnable"":0,""i32ControllerIndex"":0}";

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Runs the stand-in's Main in this process on a free port and waits until it accepts connections.</summary>
        static int StartServer()
        {
            int port = FreePort();
            MethodInfo main = Assembly.Load("FusionServer").GetType("FusionServer.Program").GetMethod("Main", Static);
            new Thread(() => { try { main.Invoke(null, new object[] { new[] { port.ToString() } }); } catch { } }) { IsBackground = true }.Start();
            // 100 tries, 100 ms apart, give the server about 10 s to accept a connection.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                try { using (new TcpClient("127.0.0.1", port)) return port; } catch (SocketException) { }
            throw new TimeoutException("FusionServer did not start on port " + port);
        }

        /// <summary>Calls a private static member of optemfusion_test_example with the console's input given and its output returned.</summary>
        static string Run(string method, string input, params object[] args)
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            var output = new StringWriter();
            Exception error = null;
            // Mono's Console.ReadKey reads the terminal through its console driver, or returns at once without
            // reading when there is none (output piped, as build.sh runs the tests): use no terminal either way,
            // so the input holds only what ReadLine reads.
            FieldInfo driver = Type.GetType("System.ConsoleDriver").GetField("driver", Static);
            object oldDriver = driver.GetValue(null);
            driver.SetValue(null, Activator.CreateInstance(Type.GetType("System.NullConsoleDriver")));
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                // A thread with a 120 s Join keeps a stalled read from hanging the test. error
                // holds the TargetInvocationException from Invoke, which is rethrown after the
                // console is restored.
                var thread = new Thread(() => { try { Example.GetMethod(method, Static).Invoke(null, args); } catch (Exception e) { error = e; } }) { IsBackground = true };
                thread.Start();
                Assert.True(thread.Join(TimeSpan.FromSeconds(120)), method + " did not end");
            }
            finally
            {
                // Restored in finally, so a timeout or failure still leaves the real console
                // driver and streams for later tests.
                driver.SetValue(null, oldDriver);
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            if (error != null)
                throw error;
            // Dropping "\r" lets the expectations use "\n" line ends only.
            return output.ToString().Replace("\r", "");
        }

        [Fact]
        public void Main_RunsTheSequenceAndPrintsEachReply()
        {
            int port = StartServer();
            // The port number is the one line ReadLine takes.
            string output = Run("Main", port + "\n", new object[] { new string[0] });

            string[] lines = output.Split('\n');
            // These are compared as sequences, so the calls must come in exactly this order.
            Assert.Equal(Calls.Replace("\r", "").Split('\n'), lines.Where(l => l.StartsWith("System.") || l.StartsWith("PFABUS")));
            // 20 calls give 20 replies: 17 bare "0" results, 2 motion statuses and 1 system status
            // make 17 + 2 + 1 = 20.
            Assert.Equal(20, lines.Count(l => l == "Raw Response >> "));
            Assert.Equal(20, lines.Count(l => l == "[{\"jsonrpc\":\"2.0\",\"result\":0,\"id\":1}]" || l.StartsWith("[{\"jsonrpc\":\"2.0\",\"result\":{")));
            Assert.Equal(20, lines.Count(l => l == "Result(s) >> "));
            Assert.Contains("i32NumberOfDevices:6", lines);
            Assert.Equal(2, lines.Count(l => l == "u32MotionStatus:0"));
            Assert.Equal(17, lines.Count(l => l == "0"));
            Assert.DoesNotContain("Exception", output);
            Assert.EndsWith("Press any key to exit ... \n\n", output);
        }

        [Fact]
        public void Main_NoServer_PrintsTheStatusAndGoesToExit()
        {
            // Nothing listens on a fresh free port, so the sequence meets a dead server.
            string output = Run("Main", FreePort() + "\n", new object[] { new string[0] });

            Assert.Contains("Get System Status ... \nHTTP Status Code returned: 0\n\n\nPress any key to exit ... \n", output);
            Assert.DoesNotContain("Raw Response", output);
            Assert.DoesNotContain("Homing", output);
        }

        [Theory]
        [InlineData("[{\"jsonrpc\":\"2.0\",\"result\":42,\"id\":1}]", "Result(s) >> \n42\n")]
        [InlineData("[{\"jsonrpc\":\"2.0\",\"result\":{\"sVersion\":\"1.2\",\"i32Mode\":3},\"id\":1}]", "Result(s) >> \nsVersion:1.2\ni32Mode:3\n")]
        [InlineData("[{\"jsonrpc\":\"2.0\",\"error\":{\"code\":-32601,\"message\":\"Method not found\",\"source\":\"A.B.C\",\"data\":7},\"id\":1}]",
                    "Result(s) >> \nCode:-32601\nData:7\nMessage:Method not found\nSource:A.B.C\n")]
        [InlineData("{\"jsonrpc\":\"2.0\",\"error\":{\"code\":-32600,\"message\":\"Invalid Request\",\"source\":\"\",\"data\":0},\"id\":1}",
                    "Code:-32600\nData:0\nMessage:Invalid Request\nSource:\n")]
        public void Reply_IsParsedAndDisplayed(string reply, string expected)
        {
            var args = new object[] { reply, null };
            string output = Run("TryToDeserializeContent", "", args);
            // args[1] is typed object, so params wraps the list as DisplayResults' one argument.
            output += Run("DisplayResults", "", args[1]);

            Assert.Equal(expected, output);
        }
    }
}
