using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Globalization;

namespace ralmerix
{
    /// <summary>
    /// Attached to the response's result property so a result can arrive as either an integer or an
    /// object. CanConvert accepts only object and int targets.
    /// </summary>
    public class CustomConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if ((objectType == typeof(System.Object)) || (objectType == typeof(int)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returning false makes serialization use the default writer, so WriteJson is never
        /// reached when writing.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        /// <summary>
        /// Integer tokens come back as their text, for example 42 becomes "42". JSON objects become
        /// a string-to-string dictionary. Every other token type (string, float, array, bool, null)
        /// yields null, which callers read as "no result".
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var obj = JToken.Load(reader);
            if (obj.Type == JTokenType.Integer)
            {
                return obj.ToString();
            }
            else if (obj.Type == JTokenType.Object)
            {
                return obj.ToObject<Dictionary<string, string>>();
            }
            else
            {
                return null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
	
    /// <summary>
    /// Holds the JSON-RPC error object. Its fields are printed as Code, Data, Message and Source.
    /// </summary>
    public class MivanexFusion_JsonErrorResponse
    {
        public int code { get; set; }
        public string message { get; set; }
        public string source { get; set; }
        public int data { get; set; }
    }
	
    /// <summary>
    /// One entry of a JSON-RPC reply. When result is null the entry is treated as an error and
    /// errResponse is shown instead.
    /// </summary>
    public class MivanexFusion_JsonResponse
    {
        public int id { get; set; }
        public string jsonrpc { get; set; }

        [JsonProperty("result")]
        [JsonConverter(typeof(CustomConverter))]
        public object result { get; set; }

        [JsonProperty("error")]
        public MivanexFusion_JsonErrorResponse errResponse { get; set; }
    }

    /// <summary>
    /// Wraps one RestSharp client. Every call sends an HTTP POST whose body is a one-element
    /// JSON-RPC batch.
    /// </summary>
    public class MivanexFusion_Demo
    {
        /// <summary>
        /// All calls share this client and the request and response fields below, so two calls made
        /// at the same time would overwrite each other's body and response.
        /// </summary>
        RestClient client;///< RestSharp client
        RestRequest r_get, r_set;///< RestSharp request
        IRestResponse ir_get, ir_set;///< RestSharp response

        /// <summary>
        /// Used as the content type of the raw request body.
        /// </summary>
        string json_string = "application/json; charset=utf-8";
        /// <summary>
        /// The body opens with "[" so it is a batch of one request. Each method closes it with
        /// "}]". Example: [{"jsonrpc":"2.0","method":"System.ISystem.GetStatus","id":1}].
        /// </summary>
        string json_rpc_pre = "[{\"jsonrpc\":\"2.0\",\"method\":\"";

        /// <summary>
        /// A fixed culture keeps the decimal point a "." whatever the machine's locale. A comma
        /// would break the JSON number.
        /// </summary>
        CultureInfo m_CultureInfo = CultureInfo.GetCultureInfo("en-US");

        /** @brief
            MivanexFusion_Demo constructor.
        */
        public MivanexFusion_Demo(string ServerUrl)
        {
            // ServerUrl is the base address. The requests add no path, so every call posts to that
            // base address.
            client = new RestClient(ServerUrl);
            // Both requests use POST because JSON-RPC carries the method in the body, not the URL.
            r_get = new RestRequest(RestSharp.Method.POST);
            r_set = new RestRequest(RestSharp.Method.POST);
        }

        /** @brief
            Get system status.
            @param[in]             method       method name
            @param[out]            eCode        HTTP status code
            @return                Result from OPTEMFUSION
        */
        public string MivanexFusion_GetStatus(string method, out HttpStatusCode eCode)
        {
            // The method name is inserted without escaping, so it must contain no quote or
            // backslash.
            string body = json_rpc_pre +
                    method +
                    "\",\"id\":1}]";

            if (r_get != null)
            {
                // Clearing first leaves exactly one body parameter, the one from this call, and
                // drops the one left by the previous call.
                r_get.Parameters.Clear();
                r_get.AddParameter(json_string, body, ParameterType.RequestBody);
                ir_get = client.Execute(r_get);
                // On success eCode is the HTTP status only. A JSON-RPC error can still arrive with
                // 200 OK inside the content.
                eCode = ir_get.StatusCode;
            }
            else
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_get.Content = "";
            }

            return ir_get.Content;
        }

        /** @brief
            Get Motor status.
            @param[in]             method       method name
            @param[in]             iCtrlIndex   controller index
            @param[out]            eCode        HTTP status code
            @return                Result from OPTEMFUSION
        */
        public string MivanexFusion_GetMotionStatus(string method, int iCtrlIndex, out HttpStatusCode eCode)
        {
            // u32MotionStatus is sent as null. The body also carries the controller index.
            string body = json_rpc_pre +
                    method +
                    "\",\"id\":1, \"params\":{\"u32MotionStatus\": null, \"i32ControllerIndex\":" +
                    iCtrlIndex +
                    "} }]";

            if (r_get != null)
            {
                r_get.Parameters.Clear();
                r_get.AddParameter(json_string, body, ParameterType.RequestBody);
                ir_get = client.Execute(r_get);
                eCode = ir_get.StatusCode;
            }
            else
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_get.Content = "";
            }

            return ir_get.Content;
        }

        /** @brief
            Motor homing.
            @param[in]             method       method name
            @param[in]             iCtrlIndex   controller index
            @param[out]            eCode        HTTP status code
            @return                Result from OPTEMFUSION
        */
        public string MivanexFusion_MotorHome(string method, int iCtrlIndex, out HttpStatusCode eCode)
        {
            // The homing body carries only the controller index.
            string body = json_rpc_pre +
                    method +
                    "\",\"id\":1, \"params\":{\"i32ControllerIndex\":" +
                    iCtrlIndex +
                    "} }]";

            if (r_set != null)
            {
                r_set.Parameters.Clear();
                r_set.AddParameter(json_string, body, ParameterType.RequestBody);
                ir_set = client.Execute(r_set);
                eCode = ir_set.StatusCode;
            }
            else
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_set.Content = "";
            }

            return ir_set.Content;
        }

        /** @brief
            Motor relative move.
            @param[in]             method              method name
            @param[in]             iCtrlIndex          controller index
            @param[in]             fRelativeDistanceUm relative moving distance in um
            @param[out]            eCode               HTTP status code
            @return                Result from OPTEMFUSION
        */
        public string MivanexFusion_MotorMoveRelative(string method, int iCtrlIndex, float fRelativeDistanceUm, out HttpStatusCode eCode)
        {
            // Example: -300.5 with format "0.0000" gives "floatDistanceUm":-300.5000. Four
            // decimals fix the precision sent, so a float is rounded to 0.0001 um.
            string body = json_rpc_pre +
                    method +
                    "\",\"id\":1, \"params\":{ \"floatDistanceUm\":" +
                    fRelativeDistanceUm.ToString("0.0000", m_CultureInfo) +
                    ", \"i32ControllerIndex\":" +
                    iCtrlIndex +
                    "} }]";

            if (r_set != null)
            {
                r_set.Parameters.Clear();
                r_set.AddParameter(json_string, body, ParameterType.RequestBody);
                ir_set = client.Execute(r_set);
                eCode = ir_set.StatusCode;
            }
            else
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_set.Content = "";
            }

            return ir_set.Content;
        }

        /** @brief
            Command the illumination device to enable or disable.
            @param[in]             method       method name
            @param[in]             iCtrlIndex   illumination index
            @param[in]             Enable       parameter for enable or disable the device (true/false)
            @param[out]            eCode        HTTP status code
            @return                Result from OPTEMFUSION
        */
        public string MivanexFusion_IlluminationEnable(string method, int iCtrlIndex, bool Enable, out HttpStatusCode eCode)
        {
            // The server receives the flag as the integer 1 or 0, not as a JSON boolean.
            string body = json_rpc_pre +
                    method +
                    "\",\"id\":1,\"params\":{ \"i32LEDEnable\":" +
                    (Enable == true ? "1" : "0") +
                    ",\"i32ControllerIndex\":" +
                    iCtrlIndex +
                    "} }]";

            if (r_set != null)
            {
                r_set.Parameters.Clear();
                r_set.AddParameter(json_string, body, ParameterType.RequestBody);
                ir_set = client.Execute(r_set);
                eCode = ir_set.StatusCode;
            }
            else
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_set.Content = "";
            }

            return ir_set.Content;
        }

        /** @brief
            Command the illumination device to set the illumination mode.
            @param[in]             method       method name
            @param[in]             iCtrlIndex   illumination index
            @param[in]             Mode         illumination mode
            @param[out]            eCode        HTTP status code
            @return                Result from OPTEMFUSION
        */
        public string MivanexFusion_IlluminationSetMode(string method, int iCtrlIndex, int Mode, out HttpStatusCode eCode)
        {
            // Mode is sent as a plain integer with no range check.
            string body = json_rpc_pre +
                    method +
                    "\",\"id\":1, \"params\":{ \"i32Mode\":" +
                    Mode +
                    ",\"i32ControllerIndex\":" +
                    iCtrlIndex +
                    "} }]";

            if (r_set != null)
            {
                r_set.Parameters.Clear();
                r_set.AddParameter(json_string, body, ParameterType.RequestBody);
                ir_set = client.Execute(r_set);
                eCode = ir_set.StatusCode;
            }
            else
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_set.Content = "";
            }

            return ir_set.Content;
        }

        /** @brief
            Command the illumination device to set the LED percentage.
            @param[in]             method                   method name
            @param[in]             iCtrlIndex               illumination index
            @param[in]             fCurrentDimmingPrcnt     Current LED percentage measure in percentage, 0 - 100 maps to the current LED now
            @param[out]            eCode                    HTTP status code
            @return                Result from OPTEMFUSION
        */
        public string MivanexFusion_IlluminationSetPercentage(string method, int iCtrlIndex, float fCurrentDimmingPrcnt, out HttpStatusCode eCode)
        {
            // Example: 50 with format "0.00" gives 50.00. Values are sent as given, so nothing
            // here clamps them to 0 to 100.
            string body = json_rpc_pre +
                    method +
                    "\",\"id\":1, \"params\":{ \"floatCurrentDimmingPrcnt\":" +
                    fCurrentDimmingPrcnt.ToString("0.00", m_CultureInfo) +
                    ",\"i32ControllerIndex\":" +
                    iCtrlIndex +
                    "} }]";

            if (r_set != null)
            {
                r_set.Parameters.Clear();
                r_set.AddParameter(json_string, body, ParameterType.RequestBody);
                ir_set = client.Execute(r_set);
                eCode = ir_set.StatusCode;
            }
            else
            {
                eCode = HttpStatusCode.MethodNotAllowed;
                ir_set.Content = "";
            }

            return ir_set.Content;
        }
    }
}
