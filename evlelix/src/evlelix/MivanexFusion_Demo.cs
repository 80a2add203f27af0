/*
 * Wraps a JSON-RPC 2.0 over HTTP client for a Mivanex Fusion server, with one method per remote
 * call. Each method builds its request body by string concatenation (an array holding a single
 * call with id 1), sets it as the body of one of two reusable POST requests, runs it synchronously
 * through the shared RestClient and keeps the response in a field. The version, status,
 * motion-status and current-position queries use r_get and ir_get; the others use r_set and
 * ir_set. All methods except the version query return the raw response text and the HTTP status
 * without parsing them.
 */
using System;
using System.Collections.Generic;

using RestSharp;
using System.Net;
using ralmerix;

namespace evlelix
{
    /// <summary>
    /// An instance holds mutable request and response fields, so each call replaces what the
    /// previous call on the same pair left there.
    /// </summary>
    public class MivanexFusion_Demo
    {
        /// <summary>
        /// Bound to ServerUrl in the constructor; the requests carry no resource path, so every
        /// POST goes to that URL itself.
        /// </summary>
        private RestSharp.RestClient client;
        private RestRequest r_get;
        private RestRequest r_set;
        /// <summary>
        /// Holds the last response from an r_get call; GetServerVersion parses its Content after
        /// executing.
        /// </summary>
        private RestSharp.IRestResponse ir_get;
        private RestSharp.IRestResponse ir_set;

        /// <summary>
        /// Passed as the parameter name in AddParameter with ParameterType.RequestBody, where
        /// RestSharp uses that name as the body's content type.
        /// </summary>
        private string json_string = "application/json; charset=utf-8";
        /// <summary>
        /// Every body starts with this prefix, followed by the method name, its closing quote,
        /// "id":1, optional params and "}]". For example, GetServerVersion sends
        /// [{"jsonrpc":"2.0","method":"System.ISystem.Version","id":1}].
        /// </summary>
        private string json_rpc_pre = "[{\"jsonrpc\":\"2.0\",\"method\":\"";
        /// <summary>
        /// Float parameters are formatted with en-US so the decimal separator is always '.',
        /// whatever the machine culture. With a comma separator, 12.5 would become 12,5 and split
        /// the params object.
        /// </summary>
        private System.Globalization.CultureInfo m_CultureInfo =
                System.Globalization.CultureInfo.GetCultureInfo("en-US");
        
        /// <summary>
        /// Both requests are created once here and then reused by every call.
        /// </summary>
        public MivanexFusion_Demo(string ServerUrl)
        {
            this.client = new RestClient(ServerUrl);
            this.r_get = new RestSharp.RestRequest(RestSharp.Method.POST);
            this.r_set = new RestSharp.RestRequest(RestSharp.Method.POST);
        }

        /// <summary>
        /// Returns true only when some response in the reply array has a result whose runtime type
        /// is exactly Dictionary&lt;string, string&gt; and that contains the key "sVersion". The
        /// first such match sets Version. In every other case Version stays "" and the result is
        /// false.
        /// </summary>
        public bool MivanexFusion_GetServerVersion(out string Version)
        {
            String json_get = json_rpc_pre + "System.ISystem.Version\",\"id\":1}]";
            Version = "";
            
            if (r_get == null)
            {
                return false;
            }

            // Clearing first keeps the previous call's body from being sent along with the new
            // one.
            r_get.Parameters.Clear();
            r_get.AddParameter(json_string,
                                json_get,
                                ParameterType.RequestBody);

            ir_get = client.Execute(r_get);

            try
            {
                var responses = Newtonsoft.Json.JsonConvert.
                    DeserializeObject<List<MivanexFusion_JsonResponse>>(ir_get.Content);

                foreach (var response in responses)
                {
                    if (response.result != null)
                    {
                        // Exact type equality is used, so a result of any other runtime type is
                        // skipped even if it holds an "sVersion" entry.
                        if (response.result.GetType() == typeof(Dictionary<string, string>))
                        {
                            foreach (var keyValuePair in (Dictionary<string, string>)response.result)
                            {
                                if (keyValuePair.Key == "sVersion")
                                {
                                    Version = keyValuePair.Value;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // A reply that is not an array lands here; it is parsed as a single response but
                // nothing is taken from it, so the method still returns false. A reply that is not
                // JSON at all, such as an error page, fails that parse too and also returns false.
                try
                {
                    Newtonsoft.Json.JsonConvert.DeserializeObject<MivanexFusion_JsonResponse>(ir_get.Content);
                }
                catch (Newtonsoft.Json.JsonException)
                {
                }
            }
            // Reached when the reply parsed as an array but no response yielded "sVersion".
            return false;
        }

        /// <summary>
        /// Sends the given method with no params and returns the response body as text. The method
        /// name is inserted unescaped, so it must contain no double quote or backslash for the body
        /// to stay valid JSON.
        /// </summary>
        public string MivanexFusion_GetStatus(String method, out HttpStatusCode eCode)
        {
            string json_get = json_rpc_pre + method + "\",\"id\":1}]";

            // r_get is assigned in the constructor. This branch reports MethodNotAllowed locally,
            // without sending anything.
            if (r_get == null)
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_get.Content = "";
                return ir_get.Content;
            }
            r_get.Parameters.Clear();
            r_get.AddParameter(json_string, 
                                json_get, 
                                ParameterType.RequestBody);
            ir_get = client.Execute(r_get);
            // eCode is the HTTP status of the exchange, not a value taken from the JSON-RPC
            // result.
            eCode = ir_get.StatusCode;

            return ir_get.Content;
        }

        /// <summary>
        /// With iCtrlIndex 2, params becomes {"u32MotionStatus": null, "i32ControllerIndex":2}. The
        /// motion status itself must be read by the caller from the returned JSON.
        /// </summary>
        public string MivanexFusion_GetMotionStatus(String method, int iCtrlIndex, out HttpStatusCode eCode)
        {
            string json_get = json_rpc_pre + method 
                                + "\",\"id\":1, \"params\":" +
                                    "{\"u32MotionStatus\": null, " +
                                    "\"i32ControllerIndex\":" + iCtrlIndex.ToString() + "} }]";

            if (r_get == null)
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_get.Content = "";
                return ir_get.Content;
            }
            r_get.Parameters.Clear();
            r_get.AddParameter(json_string,
                                json_get,
                                ParameterType.RequestBody);
            ir_get = client.Execute(r_get);
            eCode = ir_get.StatusCode;

            return ir_get.Content;
        }


        /// <summary>
        /// A command call: it uses r_set and ir_set, and its params hold only the controller index.
        /// </summary>
        public string MivanexFusion_MotorHome(String method, int iCtrlIndex, out HttpStatusCode eCode)
        {
            string json_get = json_rpc_pre + method + "\",\"id\":1, \"params\":" +
                                "{\"i32ControllerIndex\":" + iCtrlIndex.ToString() + "} }]";

            if (r_set == null)
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_set.Content = "";
                return ir_set.Content;
            }
            r_set.Parameters.Clear();
            r_set.AddParameter(json_string,
                                json_get,
                                ParameterType.RequestBody);
            ir_set = client.Execute(r_set);
            eCode = ir_set.StatusCode;

            return ir_set.Content;
        }

        /// <summary>
        /// The distance is formatted with four decimals. For example, 12.5f becomes 12.5000, and
        /// 1.23456f is rounded to 1.2346 before sending.
        /// </summary>
        public string MivanexFusion_MotorMoveRelative(String method, 
                                                    int iCtrlIndex, 
                                                    float fRelativeDistanceUm, 
                                                    out HttpStatusCode eCode)
        {
            string json_get = json_rpc_pre + method + "\",\"id\":1, \"params\":" +
                                "{ \"floatDistanceUm\":" + fRelativeDistanceUm.ToString("0.0000", m_CultureInfo) +
                                ", \"i32ControllerIndex\":" + iCtrlIndex.ToString() + "} }]";

            if (r_set == null)
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_set.Content = "";
                return ir_set.Content;
            }
            r_set.Parameters.Clear();
            r_set.AddParameter(json_string,
                                json_get,
                                ParameterType.RequestBody);
            // Overwrites ir_set, so the previous command's response is no longer available after
            // this line.
            ir_set = client.Execute(r_set);
            eCode = ir_set.StatusCode;

            return ir_set.Content;
        }

        /// <summary>
        /// Although it queries a status, it goes through r_set and ir_set, so its response replaces
        /// the last command's response in ir_set. It sends boolEnableSoftLimits as null together
        /// with the controller index.
        /// </summary>
        public string MivanexFusion_GetMotorLimitSwitchStatus(String method, int iCtrlIndex, out HttpStatusCode eCode)
        {
            string json_get = json_rpc_pre + method + "\",\"id\":1, \"params\":" +
                                "{ \"boolEnableSoftLimits\":null" +
                                ", \"i32ControllerIndex\":" + iCtrlIndex.ToString() + "} }]";

            if (r_set == null)
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_set.Content = "";
                return ir_set.Content;
            }
            r_set.Parameters.Clear();
            r_set.AddParameter(json_string,
                                json_get,
                                ParameterType.RequestBody);
            ir_set = client.Execute(r_set);
            eCode = ir_set.StatusCode;

            return ir_set.Content;
        }

        /// <summary>
        /// A query through r_get. The position is not parsed here; floatCurrentAbsPositionUm is
        /// sent as null and the caller reads the reply text.
        /// </summary>
        public string MivanexFusion_MotorGetCurrentPosition(String method, int iCtrlIndex, out HttpStatusCode eCode)
        {
            string json_get = json_rpc_pre + method + "\",\"id\":1, \"params\":" +
                                "{ \"floatCurrentAbsPositionUm\":null" +
                                ", \"i32ControllerIndex\":" + iCtrlIndex.ToString() + "} }]";

            if (r_get == null)
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_get.Content = "";
                return ir_get.Content;
            }
            r_get.Parameters.Clear();
            r_get.AddParameter(json_string,
                                json_get,
                                ParameterType.RequestBody);
            ir_get = client.Execute(r_get);
            eCode = ir_get.StatusCode;

            return ir_get.Content;
        }

        /// <summary>
        /// Enable is sent as the integer 1 or 0 rather than as JSON true or false, because
        /// i32LEDEnable is written as a number.
        /// </summary>
        public string MivanexFusion_IlluminationEnable(String method, int iCtrlIndex, bool Enable, out HttpStatusCode eCode)
        {
            string json_get = json_rpc_pre + method + "\",\"id\":1,\"params\":" +
                                "{ \"i32LEDEnable\":" + (Enable ? "1" : "0") +
                                ",\"i32ControllerIndex\":" + iCtrlIndex.ToString() + "} }]";

            if (r_set == null)
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_set.Content = "";
                return ir_set.Content;
            }
            r_set.Parameters.Clear();
            r_set.AddParameter(json_string, json_get, ParameterType.RequestBody);
            ir_set = client.Execute(r_set);
            eCode = ir_set.StatusCode;

            return ir_set.Content;
        }

        /// <summary>
        /// Mode is passed through unchanged, with no range check on this side.
        /// </summary>
        public string MivanexFusion_IlluminationSetMode(String method, int iCtrlIndex, int Mode, out HttpStatusCode eCode)
        {
            string json_get = json_rpc_pre + method + "\",\"id\":1, \"params\":" +
                "{ \"i32Mode\":" + Mode.ToString() +
                ",\"i32ControllerIndex\":" + iCtrlIndex.ToString() + "} }]";

            if (r_set == null)
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_set.Content = "";
                return ir_set.Content;
            }
            r_set.Parameters.Clear();
            r_set.AddParameter(json_string,
                                json_get,
                                ParameterType.RequestBody);
            ir_set = client.Execute(r_set);
            eCode = ir_set.StatusCode;

            return ir_set.Content;
        }

        /// <summary>
        /// The percentage is rounded to two decimals, so 37.456f goes out as 37.46 and 100f as
        /// 100.00. No range check is made before sending.
        /// </summary>
        public string MivanexFusion_IlluminationSetPercentage(String method, 
            int iCtrlIndex, 
            float fCurrentDimmingPrcnt,
            out HttpStatusCode eCode)
        {
            string json_get = json_rpc_pre + method + "\",\"id\":1, \"params\":" +
                "{ \"floatCurrentDimmingPrcnt\":" + fCurrentDimmingPrcnt.ToString("0.00", m_CultureInfo) +
                ",\"i32ControllerIndex\":" + iCtrlIndex.ToString() + "} }]";

            if (r_set == null)
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_set.Content = "";
                return ir_set.Content;
            }
            r_set.Parameters.Clear();
            r_set.AddParameter(json_string,
                                json_get,
                                ParameterType.RequestBody);
            ir_set = client.Execute(r_set);
            // As in the other commands, eCode carries the HTTP status, and any result or error
            // detail stays inside the returned Content.
            eCode = ir_set.StatusCode;

            return ir_set.Content;
        }
    }
}
