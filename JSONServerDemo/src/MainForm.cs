namespace JSONServerDemo
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Security.Policy;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml;
    using Newtonsoft.Json.Linq;
    using RestSharp;

    public partial class MainForm : Form
    {
        RestClient client;
        Thread runScript;
        bool bPaused;
        bool bFinished;
        bool bForceStop;

        public MainForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Button callback to open a file, open a file dialog then set the output string to the result
        /// 
        /// <param name="sender">instance that called the button event</param>
        /// <param name="e">event arguments</param>
        private void openFileButton_Click(object sender, EventArgs e)
        {
            if (this.openFileDialog.ShowDialog() == DialogResult.OK)
            {
                var fileName = this.openFileDialog.FileName;
                this.filenameTextBox.Text = fileName;
            }
        }

        /// <summary>
        /// Open the xml file at the specified path, then cycle through the nodes in the file executing actions in a section
        /// once all sections have been completed, set a finished variable to mark the end of the script operation 
        /// </summary>
        /// <param name="file">path of the xml file to open</param>
        async private void LoadXMLDocument(string file)
        {
            XmlDocument xmldoc = new XmlDocument();
            try
            {
                xmldoc.Load(file);
            }
            catch (Exception e)
            {
                // a missing or malformed script ends the run here, with the reason in the log
                ConsoleLog(e.Message);
                bFinished = true;
                return;
            }

            // look for sections, when found, search for inner commands
            foreach (XmlNode section in xmldoc.DocumentElement.ChildNodes)
            {
                // check if script has been stopped
                if (bForceStop == true)
                {
                    // Stop is only seen between sections here and between actions in
                    // GetActionsXML. An action already in progress, including a motor wait, runs
                    // to its end.
                    bFinished = true;
                    return;
                }

                // Only top-level "Actions" elements run. Other children of the root element, such
                // as comments or other tags, are skipped.
                if (section.Name == "Actions")
                {
                    if (section.Attributes["Name"]?.Value != null)
                    {
                        ConsoleLog("Starting Section " + section.Attributes["Name"]?.Value);
                    }
                    if (section.Attributes["Repeat"]?.Value != null) 
                    {
                        // A Repeat value that is not an integer falls through to a single pass
                        // below. A negative value gives a loop limit below 1, so that section runs
                        // zero times.
                        if (int.TryParse(section.Attributes["Repeat"]?.Value, out int repeat))
                        {
                            if (repeat == 0)
                            {
                                ConsoleLog("Repeating infinite times");
                            }
                            else
                            {
                                ConsoleLog("Repeating " + repeat + " times");
                            }
                            await GetActionsXML(section, repeat);
                            // Skip the single-pass call so a repeated section does not run one
                            // extra time.
                            continue;
                        }
                    }
                    await GetActionsXML(section);
                }
            }

            bFinished = true;
        }

        /// <summary>
        /// Get all commands in an xml node and execute them
        /// 
        /// <param name="actions">xml node containing all commands</param>
        /// <returns></returns>
        async private Task<bool> GetActionsXML(XmlNode actions, int repeat = 1)
        {
            // Repeat 0 means loop forever. The limit is set to 1 and the counter is pulled back
            // after each pass, so i stays at 0 and the loop never ends except through bForceStop.
            int loopLimit = repeat == 0 ? 1 : repeat; // if 0 is sent its an infinite loop, otherwise it's a set number of iterations

            for (int i = 0; i < loopLimit; i++) // for each iteration
            {
                // go through all actions
                foreach (XmlNode node in actions)
                {
                    // when the test is paused update the display once
                    if (bPaused == true)
                    {
                        // The buttons were all disabled when Pause was clicked. This re-enables
                        // Stop and Resume once the loop has actually reached a safe point between
                        // actions.
                        TestStartedGUIUpdate(UICONTROLS.PAUSE);
                        ConsoleLog("test paused");
                    }
                    // while the test is paused save cpu time by sleeping
                    while (bPaused == true)
                    {
                        // Stop also clears bPaused, so this wait ends and the stop check below
                        // returns at once.
                        Thread.Sleep(1);
                    }
                    // if the script has been stopped
                    if (bForceStop == true) 
                    {
                        return true;
                    }

                    // look for actions
                    if (node.Name == "Action")
                    {
                        // Missing attributes are passed as null. An unknown device or function is
                        // logged and the section carries on with the next action.
                        await RunAction(node.Attributes["DeviceName"]?.Value, node.Attributes["Description"]?.Value, node.Attributes["FunctionName"]?.Value, node.Attributes["Value"]?.Value, node.Attributes["Delay"]?.Value);
                    }
                }

                // for an infinite loop keep the counter from advancing
                if (repeat == 0)
                {
                    i--;
                }
            }

            return true;
        }

        /// <summary>
        /// Execute action, this function takes all the parameters of an action and interprets it into JSON commands to send to the camera PC
        /// 
        /// <param name="deviceName">the name of the device the command is for, what part of the system is going to be controlled</param>
        /// <param name="description">description of the action, this will be displayed to the user as the action is executed</param>
        /// <param name="functionName">the name of the function to call</param>
        /// <param name="value">the value to set a property to or the parameter for the function</param>
        /// <param name="delay">amount of time to wait</param>
        /// <returns>result of command</returns>
        async private Task<bool> RunAction(string deviceName, string description, string functionName, string value, string delay)
        {
            ConsoleLog(description);
            bool result;
            // Maps script device names to server object names. Focus and Zoom share the motor
            // path, and Led and RingLight share the light path.
            switch (deviceName)
            {
                case "Focus":
                    {
                        result = await SendRequestStepperMotor("OBTEROMotor1", functionName, value);
                    }
                    break;
                case "Zoom":
                    {
                        result = await SendRequestStepperMotor("OBTEROMotor2", functionName, value);
                    }
                    break;
                case "Led":
                    {
                        result = await SendRequestLed("PFABUSLED1", functionName, value);
                    }
                    break;
                case "RingLight":
                    {
                        result = await SendRequestLed("OBTERORingLight", functionName, value);
                    }
                    break;
                default:
                    ConsoleLog($"device: {deviceName} not recognized");
                    result = false;
                    break;
            }

            // if the delay is a valid value, wait the required amount of time
            if (int.TryParse(delay, out int timeout))
            {
                // Delay is taken as milliseconds. It also applies after a failed or unrecognised
                // action. A missing or non-integer Delay means no wait.
                Thread.Sleep(timeout);
            }

            return result;
        }

        /// <summary>
        /// execute motor action
        /// 
        /// <param name="device">the device to target with the command</param>
        /// <param name="functionName">the name of the function</param>
        /// <param name="value">the value to set a property to or the parameter for the function</param>
        /// <returns>result of command</returns>
        async private Task<bool> SendRequestStepperMotor(string device, string functionName, string value)
        {
            List<JsonParameter> parameters = new List<JsonParameter>();

            switch (functionName)
            {
                case "MoveAbs":
                    {
                        parameters.Add(new JsonParameter("floatPositionUm", value, JSONOBJECTTYPES.DOUBLE));
                        await SendRequest(1, $"{device}.IMotion.MoveToPosition", parameters);

                        return await CheckMovementFinished(device, false);
                    }
                case "MoveDown":
                    {
                        // The sign is added as text, so "250" becomes "-250" before AddParameters
                        // parses it to a double.
                        parameters.Add(new JsonParameter("floatDistanceUm", "-" + value, JSONOBJECTTYPES.DOUBLE));
                        await SendRequest(1, $"{device}.IMotion.MoveDistanceUm", parameters);

                        return await CheckMovementFinished(device, false);
                    }
                case "MoveUp":
                    {
                        parameters.Add(new JsonParameter("floatDistanceUm", value, JSONOBJECTTYPES.DOUBLE));
                        await SendRequest(1, $"{device}.IMotion.MoveDistanceUm", parameters);

                        return await CheckMovementFinished(device, false);
                    }
                case "Home":
                    {
                        await SendRequest(1, $"{device}.IMotion.Home", null);

                        return await CheckMovementFinished(device, true);
                    }
                case "SetVelocity":
                    {
                        // Only SetVelocity leaves the switch through break and reaches the
                        // property set below. Every other case returns inside the switch. The
                        // float here only validates the value; the value sent is parsed again as a
                        // double in AddParameters.
                        if (!float.TryParse(value, out _))
                        {
                            ConsoleLog("could not parse value: " + value + " used for set velocity, please input a float value");
                            return false;
                        }
                    }
                    break;
                default:
                    {
                        ConsoleLog($"command: {functionName} not recognized");
                        return false;
                    }
            }
            parameters.Add(new JsonParameter("floatTargetSpeedmm_S", value, JSONOBJECTTYPES.DOUBLE));

            return await SendRequest(1, $"{device}.IMotion.SetProperty", parameters) != "request failed";
        }

        /// <summary>
        /// check if the motor movement is still in progress, keep looping until movement is completed
        ///
        /// <param name="device">the device to target with the command</param>
        /// <param name="bHome">signifies if its a home command</param>
        /// <returns>result of activity</returns>
        async private Task<bool> CheckMovementFinished(string device, bool bHome)
        {
            // The first status poll happens one second after the move request is sent.
            Thread.Sleep(1000);
            bool stopped = false;

            List<JsonParameter> jsonParameters = new List<JsonParameter>();
            // A NULL-typed parameter names the property to read. It is sent as null, and the
            // server's value comes back under result.u32MotionStatus.
            jsonParameters.Add(new JsonParameter("u32MotionStatus", null, JSONOBJECTTYPES.NULL));

            while (stopped == false) // while not stopped
            {
                // get motion status
                string s_retVal = await SendRequest(1, $"{device}.IMotion.GetProperty", jsonParameters );

                try
                {
                    // If SendRequest failed it returns "request failed", which is not JSON.
                    // Parsing it throws into the catch below, which logs that text and returns
                    // false.
                    var token = JObject.Parse(s_retVal).SelectToken("result.u32MotionStatus");

                    if (token != null)
                    {
                        int movementResult = int.Parse(token.ToString());

                        // moving
                        if ((movementResult & 0x0040) != 0)
                        {
                        }
                        // stopped
                        else
                        {
                            // A homing move is only accepted as finished after a second stopped
                            // reading taken two seconds later.
                            if (bHome == true)
                            {
                                // do again to verify that the device file doesnt indicate stopped before notifing the device has stopped
                                Thread.Sleep(2000);

                                // again to verify
                                while(stopped == false) 
                                {
                                    // get motion status
                                    s_retVal = await SendRequest(1, $"{device}.IMotion.GetProperty", jsonParameters );

                                    token = JObject.Parse(s_retVal).SelectToken("result.u32MotionStatus");

                                    if (token != null)
                                    {
                                        movementResult = int.Parse(token.ToString());

                                        // moving
                                        if ((movementResult & 0x0040) != 0)
                                        {
                                        }
                                        else
                                        {
                                            stopped = true;
                                        }
                                    }
                                    else
                                    {
                                        ConsoleLog("Cannot get motion status!");

                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                stopped = true;
                            }
                        }
                    }
                    else
                    {
                        ConsoleLog("Cannot get motion status!");

                        return false;
                    }
                }
                catch (Exception)
                {
                    // if an exception is thrown something went wrong, store last result to display to the script operator
                    ConsoleLog(s_retVal);
                    // This path returns false, so the caller's action result is false, but the
                    // script still continues.
                    return false;
                }

                // wait 1 second then check again
                Thread.Sleep(1000);
            }

            ConsoleLog("Movement Finished!");

            return true;
        }

        /// <summary>
        /// set light properties
        /// 
        /// <param name="device">the device to target with the command</param>
        /// <param name="functionName">the name of the function</param>
        /// <param name="value">the value to set a property to or the parameter for the function</param>
        /// <returns>result of command</returns>
        async private Task<bool> SendRequestLed(string device, string functionName, string value)
        {
            List<JsonParameter> jsonParameters = new List<JsonParameter>();

            switch (functionName)
            {
                case "LedEnable":
                    {
                        jsonParameters.Add(new JsonParameter("i32LEDEnable", value, JSONOBJECTTYPES.INT));

                        return await SendRequest(1, $"{device}.IIlluminate.SetProperty", jsonParameters) != "request failed";
                    }
                case "Illumination":
                    {
                        // The mode is read first because the property that gets written depends on
                        // it.
                        jsonParameters.Add(new JsonParameter("i32Mode", null, JSONOBJECTTYPES.NULL));

                        // get illumination mode
                        string s_retVal = await SendRequest(1, $"{device}.IIlluminate.GetProperty", jsonParameters);

                        try
                        {
                            // get the current mode from the result
                            var token = JObject.Parse(s_retVal).SelectToken("result.i32Mode");
                            if (token == null)
                            {
                                ConsoleLog("failed to get illumination mode");
                                return false;
                            }

                            var obj = (JObject)JObject.Parse(s_retVal)["result"];
                            if (obj == null)
                            {
                                ConsoleLog("failed to get illumination mode");
                                return false;
                            }

                            var jvalue = (JValue)obj["i32Mode"];
                            if (jvalue == null)
                            {
                                ConsoleLog("failed to get illumination mode");
                                return false;
                            }

                            // Mode 0 writes the dimming percentage: voltage dimming for the ring
                            // light and current dimming for the other light. Any other mode writes
                            // the duty cycle percentage instead.
                            int result = int.Parse(jvalue.ToString());

                            // clear the json parameters and add ones depending on what mode we are in
                            jsonParameters.Clear();

                            String property = device == "OBTERORingLight" ? "floatVoltageDimmingPrcnt" : "floatCurrentDimmingPrcnt";
                            jsonParameters.Add(new JsonParameter(result == 0 ? property : "floatDutyCyclePrcnt", value, JSONOBJECTTYPES.DOUBLE));

                            if (await SendRequest(1, $"{device}.IIlluminate.SetProperty", jsonParameters) == "request failed")
                                return false;
                        }
                        catch (Newtonsoft.Json.JsonReaderException)
                        {
                            ConsoleLog("failed to get property");
                            return false;
                        }

                        return true;
                    }
                default:
                    {
                        ConsoleLog($"command: {functionName} not recognized");
                        return false;
                    }
            }
        }

        /// <summary>
        /// display text to the main log window, use a delegate to ensure safe access to the other threads
        /// 
        /// <param name="text">text to display</param>
        private void ConsoleLog(string text)
        {
            // Invoke blocks the calling thread until the UI thread has appended the text. Calling
            // it from the UI thread itself runs the code directly.
            this.logTextBox.Invoke(new MethodInvoker(() => {                
                this.logTextBox.Text += text + "\n";
                this.logTextBox.SelectionStart = this.logTextBox.Text.Length;
                this.logTextBox.ScrollToCaret();
            }));
        }

        /// <summary>
        /// send request to the camera PC
        /// 
        /// <param name="id">the id of the request, this naming can be ignore its from how JSON commands are defined</param>
        /// <param name="func">the action to execute</param>
        /// <param name="parameters">they additional parameters the function needs to execute</param>
        /// <returns>result of function</returns>
        async private Task<string> SendRequest(int id, string func, List<JsonParameter> parameters = null)
        {
            // create base object
            JObject rpcReq = new JObject(
            new JProperty("jsonrpc", "2.0"),
            new JProperty("method", func),
            new JProperty("id", id));

            // Every request carries a params object, even one with no parameters, because
            // AddParameters always adds i32ControllerIndex.
            if (parameters == null)
            {
                parameters = new List<JsonParameter>();
            }

            // add passed to paramters list to the object
            if (!AddParameters(parameters, out JObject paramsObject))
            {
                ConsoleLog("adding parameters failed");
                return "request failed";
            }
            rpcReq.Add(new JProperty("params", paramsObject));

            // GetProperty requests are never echoed, so motion polling every second does not flood
            // the log.
            if (displayJSONCheckbox.Checked == true && func.Contains("GetProperty") == false)
            {
                ConsoleLog("json: " + rpcReq);
            }

            // add the object to the body of the request, then send it
            try
            {
                var request = new RestRequest().AddHeader("Accept", "application/json").AddJsonBody(rpcReq.ToString(), "application/json");

                Thread.Sleep(500);
                // Returns the raw body text. Parsing it is left to each caller.
                var response = await client.PostAsync(request);
                return response.Content;
            }
            catch(Exception) // if something went wrong notify user
            {
                 ConsoleLog("request failed");
                // Callers that parse the reply get this non-JSON text and fail at parse time; the
                // property setters compare with it.
                return "request failed";
            }
        }

        /// <summary>
        /// add parameter objects to the object, this is needed for some functions
        /// 
        /// <param name="parameters">list of parameters containing everything to add</param>
        /// <paramName name="paramsObject">object to store the parameters into</param>
        /// <returns>if parameter addition finished successfully</returns>
        private bool AddParameters(List<JsonParameter> parameters, out JObject paramsObject)
        {
            // i32ControllerIndex is always 0 and is always the first property.
            paramsObject = new JObject(new JProperty("i32ControllerIndex", 0));
            foreach (var param in parameters)
            {
                CultureInfo provider = CultureInfo.InvariantCulture; // by default use invariant culture
                if (param.sValue != null) // ignore the output of the function here
                {
                    // try to detect correct number format: '1,000.5' and '1.000,5'
                    if (Regex.IsMatch(param.sValue, @"^-?(:?[\d,]+\.)*\d+$"))
                        provider = new CultureInfo("en-US");
                    else if (Regex.IsMatch(param.sValue, @"^-?(:?[\d.]+,)*\d+$"))
                        provider = new CultureInfo("de-DE");
                }

                try
                {
                    if (param.eType == JSONOBJECTTYPES.NULL)
                        paramsObject.Add(new JProperty(param.sName, null));
                    else if (param.eType == JSONOBJECTTYPES.INT)
                        paramsObject.Add(new JProperty(param.sName, int.Parse(param.sValue, NumberStyles.Number, provider)));
                    else if (param.eType == JSONOBJECTTYPES.DOUBLE)
                        paramsObject.Add(new JProperty(param.sName, double.Parse(param.sValue, NumberStyles.Number, provider)));
                    else if (param.eType == JSONOBJECTTYPES.BOOL)
                        paramsObject.Add(new JProperty(param.sName, bool.Parse(param.sValue)));
                    else if (param.eType == JSONOBJECTTYPES.STRING)
                        paramsObject.Add(new JProperty(param.sName, param.sValue));
                }
                catch (System.Exception ex)
                {
                    // A format or overflow error in any parameter aborts the whole request with
                    // false. Any other exception is rethrown.
                    if (ex is System.FormatException)
                    {
                        ConsoleLog("parameter: " + param.sName + " has incorrect value: " + param.sValue + " expected paramter of type: " + param.eType.ToString());
                    }
                    else if (ex is System.OverflowException)
                    {
                        ConsoleLog("parameter: " + param.sName + " has out of bounds value: " + param.sValue);
                    }
                    else
                    {
                        throw;
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// if the run button is clicked, load the file and set up the variables then start the seperate thread
        /// 
        /// <param name="sender">instance that called the button event</param>
        /// <param name="e">event arguments</param>
        private void startScriptButton_Click(object sender, EventArgs e)
        {
            string ipAddress = this.ipTextBox.Text;

            try
            {
                if (ipTextBox.Text.IndexOf("http://") != 0 && ipTextBox.Text.IndexOf("https://") != 0)
                {
                    ipAddress = "http://" + ipAddress;
                }

                if (ipAddress.IndexOf(":", ipAddress.IndexOf("//") + 2) == -1)
                {
                    ipAddress += ":991";
                }

                client = new RestClient(ipAddress);
            }
            catch (Exception)
            {
                MessageBox.Show("please enter valid address");
                return;
            }

            // Runs on the UI thread, so the log is written directly here without ConsoleLog.
            this.logTextBox.Clear();

            this.logTextBox.Text += "running tests on address: " + ipAddress + "\n";
            runScript = new Thread(() => LoadXMLDocument(this.filenameTextBox.Text));
            
            // Flags are reset before the script thread and the watcher start, so neither of them
            // sees a value left over from the previous run.
            bFinished = false;
            bPaused = false;
            bForceStop = false;
            
            runScript.Start();

            TestStartedGUIUpdate(UICONTROLS.START);

            Task.Run(() =>
            {
                // Waits for LoadXMLDocument to set bFinished, because the thread can exit before
                // the script has finished.
                while (!bFinished)
                {
                    Thread.Sleep(1);
                }

                runScript.Join();

                TestStartedGUIUpdate(UICONTROLS.STOP);

                ConsoleLog("test finished");

                // Cleared only after the run has ended, so a stop stays in effect until every loop
                // level has returned.
                bForceStop = false;
            });


        }

        // action if the stop button is clicked
        private void stopButton_Click(object sender, EventArgs e)
        {
            // All buttons stay disabled until the watcher restores them through STOP once the
            // script has returned.
            TestStartedGUIUpdate(UICONTROLS.DISABLE);
            ConsoleLog("test stopping...");
            bForceStop = true;
            // Releases a paused loop so it can reach its stop check.
            bPaused = false;
        }

        // action if the pause button is clicked
        private void pauseButton_Click(object sender, EventArgs e)
        {
            if (bPaused)
            {
                TestStartedGUIUpdate(UICONTROLS.UNPAUSE);
                ConsoleLog("test resumed...");
                bPaused = false;
            }
            else
            {
                // Buttons stay disabled until GetActionsXML reaches the next action and shows
                // Resume.
                TestStartedGUIUpdate(UICONTROLS.DISABLE);
                ConsoleLog("test pausing...");
                bPaused = true;
            }
        }

        /// <summary>
        /// set the ui buttons for the different stages of script operation
        /// 
        /// <param name="control">what buttons to set</param>
        private void TestStartedGUIUpdate(UICONTROLS control) 
        {
            switch (control) 
            {
                case UICONTROLS.START:
                    {                        
                        // Invoke is used because this method is called from the script thread and
                        // the watcher task, not only from the UI thread.
                        startScriptButton.Invoke(new MethodInvoker(() => { startScriptButton.Enabled = false; }));
                        stopButton.Invoke(new MethodInvoker(() => { stopButton.Enabled = true; }));
                        pauseButton.Invoke(new MethodInvoker(() => { pauseButton.Text = "Pause"; pauseButton.Enabled = true; }));
                        break;
                    }
                case UICONTROLS.STOP:
                    {
                        startScriptButton.Invoke(new MethodInvoker(() => { startScriptButton.Enabled = true; }));
                        stopButton.Invoke(new MethodInvoker(() => { stopButton.Enabled = false; }));
                        pauseButton.Invoke(new MethodInvoker(() => { pauseButton.Text = "Pause"; pauseButton.Enabled = false; }));
                        break;
                    }
                case UICONTROLS.PAUSE:
                    {
                        stopButton.Invoke(new MethodInvoker(() => { stopButton.Enabled = true; }));
                        pauseButton.Invoke(new MethodInvoker(() => { pauseButton.Enabled = true; pauseButton.Text = "Resume"; }));

                        break;
                    }
                case UICONTROLS.UNPAUSE:
                    {
                        stopButton.Invoke(new MethodInvoker(() => { stopButton.Enabled = true; }));
                        pauseButton.Invoke(new MethodInvoker(() => { pauseButton.Enabled = true; pauseButton.Text = "Pause"; }));

                        break;
                    }
                case UICONTROLS.DISABLE:
                    {
                        startScriptButton.Invoke(new MethodInvoker(() => {  startScriptButton.Enabled = false; }));
                        stopButton.Invoke(new MethodInvoker(() => {  stopButton.Enabled = false; }));
                        pauseButton.Invoke(new MethodInvoker(() => {  pauseButton.Enabled = false; }));

                        break;
                    }
                default: break;

            }
        }
    }
}
