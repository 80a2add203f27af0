// Stand-in for the controller system's JSON-RPC server (HTTP POST, port 991) that JSONServerDemo, evlelix and
// ralmerix call. The real server commands motors and lights; this one only keeps the state its clients set and
// read: a motor moves to its target in time at its target speed, a light keeps the properties set on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FusionServer
{
    /// <summary>A JSON-RPC error: unknown method or property, or a missing parameter.</summary>
    class RpcException : Exception
    {
        public readonly int Code;

        public RpcException(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    /// <summary>One device of the system, named by the first part of a method name.</summary>
    class Device
    {
        public readonly string Interface;
        protected readonly Dictionary<string, JToken> properties;

        public Device(string iface, Dictionary<string, JToken> properties)
        {
            Interface = iface;
            this.properties = properties;
        }

        public virtual JToken Invoke(string function, JObject parameters)
        {
            switch (function)
            {
                case "SetProperty":
                    foreach (var p in parameters.Properties().Where(p => p.Name != "i32ControllerIndex"))
                    {
                        if (!properties.ContainsKey(p.Name))
                            throw new RpcException(-32602, "Unknown property " + p.Name);
                        properties[p.Name] = p.Value;
                    }
                    return 0;
                case "GetProperty":
                    // The names to read are the parameters sent as null.
                    return new JObject(parameters.Properties().Where(p => p.Value.Type == JTokenType.Null)
                        .Select(p => new JProperty(p.Name, Get(p.Name))));
                default:
                    throw new RpcException(-32601, "Method not found");
            }
        }

        protected virtual JToken Get(string name)
        {
            if (!properties.TryGetValue(name, out JToken value))
                throw new RpcException(-32602, "Unknown property " + name);
            return value;
        }

        protected static double Required(JObject parameters, string name)
        {
            JToken value = parameters[name];
            if (value == null || (value.Type != JTokenType.Float && value.Type != JTokenType.Integer))
                throw new RpcException(-32602, "Missing parameter " + name);
            return (double)value;
        }
    }

    /// <summary>A motor: a move takes its distance over floatTargetSpeedmm_S, with bit 0x40 of u32MotionStatus set.</summary>
    class Motor : Device
    {
        double from, to;
        DateTime start, end;

        public Motor() : base("IMotion", new Dictionary<string, JToken>
        {
            { "floatTargetSpeedmm_S", 1.0 },
            { "boolEnableSoftLimits", false },
        })
        {
        }

        bool Moving => DateTime.Now < end;

        double Position => Moving ? from + (to - from) * (DateTime.Now - start).TotalSeconds / (end - start).TotalSeconds : to;

        void MoveTo(double target)
        {
            DateTime now = DateTime.Now;
            double position = Position;
            end = now.AddSeconds(Math.Abs(target - position) / 1000.0 / (double)properties["floatTargetSpeedmm_S"]);
            from = position;
            to = target;
            start = now;
        }

        public override JToken Invoke(string function, JObject parameters)
        {
            switch (function)
            {
                case "MoveToPosition":
                    MoveTo(Required(parameters, "floatPositionUm"));
                    return 0;
                case "MoveDistanceUm":
                    MoveTo(Position + Required(parameters, "floatDistanceUm"));
                    return 0;
                case "Home":
                    MoveTo(0);
                    return 0;
                default:
                    return base.Invoke(function, parameters);
            }
        }

        protected override JToken Get(string name)
        {
            switch (name)
            {
                case "floatCurrentAbsPositionUm":
                    return Math.Round(Position, 4);
                case "u32MotionStatus":
                    return Moving ? 0x40 : 0;
                default:
                    return base.Get(name);
            }
        }
    }

    /// <summary>The system object: server version and status.</summary>
    class SystemDevice : Device
    {
        readonly DateTime started = DateTime.Now;

        public SystemDevice() : base("ISystem", new Dictionary<string, JToken>())
        {
        }

        public override JToken Invoke(string function, JObject parameters)
        {
            switch (function)
            {
                case "Version":
                    return new JObject(new JProperty("sVersion", typeof(SystemDevice).Assembly.GetName().Version.ToString()));
                case "GetStatus":
                    return new JObject(
                        new JProperty("i32SystemStatus", 0),
                        new JProperty("i32NumberOfDevices", Program.Devices.Count - 1),
                        new JProperty("u32UpTimeS", (uint)(DateTime.Now - started).TotalSeconds));
                default:
                    throw new RpcException(-32601, "Method not found");
            }
        }
    }

    static class Program
    {
        public static readonly Dictionary<string, Device> Devices = new Dictionary<string, Device>
        {
            { "System", new SystemDevice() },
            { "PFABUSMotor1", new Motor() },
            { "OBTEROMotor1", new Motor() },
            { "OBTEROMotor2", new Motor() },
            { "PFABUSLED1", Light() },
            { "PFABUSLED2", Light() },
            { "OBTERORingLight", Light() },
        };

        static Device Light()
        {
            return new Device("IIlluminate", new Dictionary<string, JToken>
            {
                { "i32LEDEnable", 0 },
                { "floatCurrentDimmingPrcnt", 0.0 },
                { "floatVoltageDimmingPrcnt", 0.0 },
                { "floatDutyCyclePrcnt", 0.0 },
                { "i32Mode", 0 },
            });
        }

        /// <summary>FusionServer.exe [port]: serves JSON-RPC 2.0 over HTTP POST on localhost (default port 991).</summary>
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 991;
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"JSON-RPC server on port {port}");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();

                JToken reply;
                try
                {
                    JToken request = JToken.Parse(body);
                    reply = request is JArray batch ? new JArray(batch.Select(Call)) : (JToken)Call(request);
                }
                catch (JsonReaderException e)
                {
                    reply = Error(null, null, new RpcException(-32700, "Parse error: " + e.Message));
                }

                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static JObject Call(JToken request)
        {
            JToken id = request["id"];
            string method = (string)request["method"];
            JObject parameters = request["params"] as JObject ?? new JObject();
            Console.WriteLine($"{method} {parameters.ToString(Formatting.None)}");

            try
            {
                string[] parts = (method ?? "").Split('.');
                if (parts.Length != 3 || !Devices.TryGetValue(parts[0], out Device device) || device.Interface != parts[1])
                    throw new RpcException(-32601, "Method not found");

                JToken result = device.Invoke(parts[2], parameters);
                return new JObject(new JProperty("jsonrpc", "2.0"), new JProperty("result", result), new JProperty("id", id));
            }
            catch (Exception e)
            {
                // A value of the wrong type (a speed of 0 or a text, say) is an internal error, not a crash.
                var error = e as RpcException ?? new RpcException(-32603, "Internal error: " + e.Message);
                Console.WriteLine($"  error {error.Code}: {error.Message}");
                return Error(id, method, error);
            }
        }

        static JObject Error(JToken id, string method, RpcException e)
        {
            return new JObject(
                new JProperty("jsonrpc", "2.0"),
                new JProperty("error", new JObject(
                    new JProperty("code", e.Code),
                    new JProperty("message", e.Message),
                    new JProperty("source", method ?? ""),
                    new JProperty("data", 0))),
                new JProperty("id", id));
        }
    }
}
