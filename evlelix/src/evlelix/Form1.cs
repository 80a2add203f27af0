/*
 * A desktop test panel asks for a localhost port, then drives one motor and one LED by calling
 * MivanexFusion_ methods on the field of, each returning a raw reply string plus an
 * HttpStatusCode. Every handler follows the same path: call, check for OK, then log the raw text,
 * pass it to TryToDeserializeContent, and hand the resulting list to DisplayResults or
 * FindDataInContent. The constructor's server-version check sets bPeriodicStatusEnable, which
 * gates the one-second timer that refreshes the motor position. The fields rawContent, ecode and
 * myContent are shared by all handlers and are overwritten on each call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using System.Globalization;

//The following libraries are required to support MivanexFusion_Demo class. 
using System.Net;
using System.Security.Cryptography.X509Certificates;
using RestSharp;
using System.Net.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ralmerix;

namespace evlelix
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Created only in the constructor; when the port prompt is left empty the process exits
        /// first, so handlers always see it set.
        /// </summary>
        MivanexFusion_Demo of;
        /// <summary>
        /// Status of the most recent call, written by each handler through an out argument and read
        /// just after.
        /// </summary>
        HttpStatusCode ecode;

        string rawContent;
        string sVersion;
        /// <summary>
        /// Replaced rather than appended to on each parse, because TryToDeserializeContent assigns
        /// a fresh list to its out parameter.
        /// </summary>
        List<object> myContent = new List<object>();
        /// <summary>
        /// Counts failed status checks in timer1_Tick; the shown code only increments it.
        /// </summary>
        int iTickFailCounter = 0;
        /// <summary>
        /// When false, timer1_Tick does nothing, so periodic polling stops for the rest of the
        /// session.
        /// </summary>
        bool bPeriodicStatusEnable;

        public Form1()
        {
            InitializeComponent();
            //Read the URL of the MivanexFusion WEBSERVER ( 'http://localhost:port_number' )  
            string sURLBase = Microsoft.VisualBasic.Interaction.InputBox("Please enter the server port number.", "Mivanex Fusion", "991", -1, -1);
            // InputBox returns an empty string when the dialog is cancelled or cleared, so either
            // case ends the process with exit code 1.
            if (sURLBase.Length == 0)
            {
                Environment.Exit(1);
            }
            else
            {
                string sURL = "http://localhost:" + sURLBase;
                of = new MivanexFusion_Demo(sURL);
            }
            //IMPORTANT : first time establish communication with Mivanex-Fusion Web Service HTTP Server 
            //and retrieive HTTP Server version
            bPeriodicStatusEnable = of.MivanexFusion_GetServerVersion(out sVersion);
            // A failed version request still leaves the form open, but periodic status stays off
            // and the user is told to restart.
            if (bPeriodicStatusEnable)
            {
                textBox_serverVersion.Text = "JSON " + sVersion;
            }
            else
            {
                textBox_serverVersion.Text = "NOT Connected";
                //Inform User
                listBox_output.Items.Add("Check the Server connection");
                listBox_output.Items.Add("Restart the application once Server is running ... ");
                listBox_output.Refresh();
            }
        }
        //Refresh the Listbox contents according to given parameter
        private void refreshListBox(ListBox lb)
        {
            lb.Refresh();
            // Setting TopIndex to the last index scrolls the newest line into view; with 5 items
            // it becomes 4.
            lb.TopIndex = (lb.Items.Count - 1);
        }
        //Helper function - Try to convert (Deserialize) the HTTP reply obtained with a 'OK' status
        private void TryToDeserializeContent(string content, out List<object> output)
        {
            // Starts empty, so when the array parse below fails the caller receives an empty list
            // and DisplayResults adds nothing.
            output = new List<object>();
            try
            {
                // Expects the reply to be a JSON array of response objects, one list entry per
                // array element.
                List<MivanexFusion_JsonResponse> jsonContent = JsonConvert.DeserializeObject<List<MivanexFusion_JsonResponse>>(content);
                foreach (var oNext in jsonContent)
                {
                    // Each element contributes exactly one item: its result when present,
                    // otherwise its errResponse, so the output keeps the reply's order and length.
                    if (oNext.result != null)
                        output.Add(oNext.result);
                    else
                        output.Add(oNext.errResponse);
                }

            }
            catch (JsonSerializationException)
            {
                // Reached when the body is not an array; it is re-read as a single response object
                // and its error fields go only to the console, not to the list box.
                var jsonPartial = JsonConvert.DeserializeObject<MivanexFusion_JsonResponse>(content);
                Console.WriteLine("Code:{0}\nData:{1}\nMessage:{2}\nSource:{3}",
                                    jsonPartial.errResponse.code,
                                    jsonPartial.errResponse.data,
                                    jsonPartial.errResponse.message,
                                    jsonPartial.errResponse.source);
            }
        }
        //Helper function - Just display what can be converted as a KeyValuePair
        private void DisplayResults(List<object> lContent)
        {
            // An empty list, as produced by a failed array parse, adds nothing at all, not even
            // the header line.
            if (lContent.Count > 0)
            {
                listBox_output.Items.Add("Result(s) >> ");
                foreach (var item in lContent)
                {
                    // Uses an exact type match, so only items that are precisely
                    // Dictionary<string, string> are expanded into Key:Value lines.
                    if (item.GetType() == typeof(Dictionary<string, string>))
                    {
                        Dictionary<string, string> myItemDict = (Dictionary<string, string>)item;
                        foreach (KeyValuePair<string, string> entry in myItemDict)
                        {
                            listBox_output.Items.Add(String.Format("{0}:{1}", entry.Key, entry.Value));
                        }
                    }
                    else if (item.GetType() == typeof(MivanexFusion_JsonErrorResponse))
                    {
                        MivanexFusion_JsonErrorResponse myErrItem = (MivanexFusion_JsonErrorResponse)item;
                        listBox_output.Items.Add(String.Format("Code:{0}", myErrItem.code));
                        listBox_output.Items.Add(String.Format("Data:{0}", myErrItem.data));
                        listBox_output.Items.Add(String.Format("Message:{0}", myErrItem.message));
                        listBox_output.Items.Add(String.Format("Source:{0}", myErrItem.source));
                    }
                    else
                    {
                        // Any other item type is added as-is, so the list box shows its ToString
                        // text.
                        listBox_output.Items.Add(item);
                    }
                }

            }
        }
        //Helper function - Search the content for a Key
        private bool FindDataInContent(List<object> lContent, string key, out string value)
        {
            // Set before any search so the out value is String.Empty whenever false is returned.
            value = String.Empty;
            if (lContent.Count > 0)
            {
                foreach (var item in lContent)
                {
                    if (item.GetType() == typeof(Dictionary<string, string>))
                    {
                        Dictionary<string, string> myItemDict = (Dictionary<string, string>)item;
                        foreach (KeyValuePair<string, string> entry in myItemDict)
                        {
                            // Case-sensitive ordinal match, and the first matching key across all
                            // dictionaries wins.
                            if (entry.Key.Equals(key))
                            {
                                value = entry.Value;
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }
        //Report LED 1 PWM 
        private void trackBar_led1_pwm_Scroll(object sender, EventArgs e)
        {
            // Only the label changes on scroll; the value reaches the server when
            // button_led1_setpwm is clicked. For example, position 40 shows "40%".
            textBox_led1_pwm.Text = trackBar_led1_pwm.Value + "%";
        }
        //Call the Home function for Motor 1
        private void button_motorhome_Click(object sender, EventArgs e)
        {
            //First test if the motor Limital Switch are enabled
            rawContent = of.MivanexFusion_GetMotorLimitSwitchStatus("PFABUSMotor1.IMotion.GetProperty", 0, out ecode);
            // A non-OK status skips parsing, but homing still continues below.
            if (ecode != HttpStatusCode.OK)
            {
                listBox_output.Items.Add(String.Format("HTTP Status Code returned: {0}", ecode));
            }
            else
            {
                listBox_output.Items.Add("Raw Response >> " + rawContent);
                TryToDeserializeContent(rawContent, out myContent);
                //Search for boolEnableSoftLimits
                foreach (var item in myContent)
                {
                    if (item.GetType() == typeof(Dictionary<string, string>))
                    {
                        Dictionary<string, string> myItemDict = (Dictionary<string, string>)item;
                        foreach (KeyValuePair<string, string> entry in myItemDict)
                        {
                            if (entry.Key == "boolEnableSoftLimits")
                            {
                                if(entry.Value.Equals("true",StringComparison.CurrentCultureIgnoreCase))
                                {

                                }
                            }
                        }
                    }
                }
            }
            refreshListBox(listBox_output);
            // Holds the UI thread for half a second between the limit-switch query and the home
            // command.
            Thread.Sleep(500);

            //Try to order MOTOR HOME
            rawContent = of.MivanexFusion_MotorHome("PFABUSMotor1.IMotion.Home", 0, out ecode);
            if (ecode != HttpStatusCode.OK)
            {
                listBox_output.Items.Add(String.Format("HTTP Status Code returned: {0}", ecode));
            }
            else
            {
                listBox_output.Items.Add("Raw Response >> " + rawContent);
                TryToDeserializeContent(rawContent, out myContent);
                DisplayResults(myContent);
            }
            refreshListBox(listBox_output);


            //Test HomeState ( Polling operation - 20 s timeout )

            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Starts at 0, so if no reply carries u32MotionStatus the loop condition is false and
            // polling ends after one pass.
            uint homeFlagState = 0;

            // The body runs at least once, so status is read even if homing finished immediately;
            // each pass also appends the raw reply to the output list.
            do
            {
                rawContent = of.MivanexFusion_GetMotionStatus("PFABUSMotor1.IMotion.GetProperty", 0, out ecode);
                if (ecode != HttpStatusCode.OK)
                {
                    listBox_output.Items.Add(String.Format("HTTP Status Code returned: {0}", ecode));
                }
                else
                {
                    listBox_output.Items.Add("Raw Response >> " + rawContent);
                    TryToDeserializeContent(rawContent, out myContent);
                    //Search for u32MotionStatus ( bit 64: Home in Progress )                   
                    foreach (var item in myContent)
                    {
                        if (item.GetType() == typeof(Dictionary<string, string>))
                        {
                            Dictionary<string, string> myItemDict = (Dictionary<string, string>)item;
                            foreach (KeyValuePair<string, string> entry in myItemDict)
                            {
                                if (entry.Key.Equals("u32MotionStatus",StringComparison.CurrentCultureIgnoreCase))
                                {
                                    // Keeps the last value found; a later reply without the key
                                    // leaves the previous flags in place.
                                    homeFlagState = uint.Parse(entry.Value);
                                    // Leaves only the inner dictionary loop, and the outer loop
                                    // goes on to any remaining items.
                                    break;
                                }
                            }
                        }
                    }
                }
                //Timeout test
                if (sw.ElapsedMilliseconds > 20000)
                {
                    //Timeout
                    break;
                }
                else
                {
                    //Wait
                    System.Threading.Thread.Sleep(50);
                }
            } while ((homeFlagState & 64u) == 64u);

            // The final refresh shows every line logged while polling, since the loop itself never
            // refreshes the list box.
            Thread.Sleep(500);
            refreshListBox(listBox_output);
        }
        //Call the Motion Status function for Motor 1
        private void button_getmotionstatus_Click(object sender, EventArgs e)
        {
            // Reads the same property group as the homing poll, but shows every returned field
            // instead of looking for one key.
            rawContent = of.MivanexFusion_GetMotionStatus("PFABUSMotor1.IMotion.GetProperty", 0, out ecode);
            if (ecode != HttpStatusCode.OK)
            {
                listBox_output.Items.Add(String.Format("HTTP Status Code returned: {0}", ecode));
            }
            else
            {
                listBox_output.Items.Add("Raw Response >> " + rawContent);
                TryToDeserializeContent(rawContent, out myContent);
                DisplayResults(myContent);
            }
            refreshListBox(listBox_output);
        }
        //Call the System Status function
        private void button_systemstatus_Click(object sender, EventArgs e)
        {
            // Uses the same call that timer1_Tick makes each second, but shows the full reply.
            rawContent = of.MivanexFusion_GetStatus("System.ISystem.GetStatus", out ecode);
            if (ecode != HttpStatusCode.OK)
            {
                listBox_output.Items.Add(String.Format("HTTP Status Code returned: {0}", ecode));
            }
            else
            {
                listBox_output.Items.Add("Raw Response >> " + rawContent);
                TryToDeserializeContent(rawContent, out myContent);
                DisplayResults(myContent);
            }
            refreshListBox(listBox_output);
        }

        //
        // LED 1 ENABLE CHECKBOX
        // 
        private void checkBox_led1_enable_CheckedChanged(object sender, EventArgs e)
        {
            // Fires on every toggle, including unchecking, and sends the box's new Checked state.
            rawContent = of.MivanexFusion_IlluminationEnable("PFABUSLED1.IIlluminate.SetProperty", 0, checkBox_led1_enable.Checked, out ecode);
            if (ecode != HttpStatusCode.OK)
            {
                listBox_output.Items.Add(String.Format("HTTP Status Code returned: {0}", ecode));
            }
            else
            {
                listBox_output.Items.Add("Raw Response >> " + rawContent);
                TryToDeserializeContent(rawContent, out myContent);
                DisplayResults(myContent);
            }
            refreshListBox(listBox_output);
        }
        //LED 1 SET PWM 
        private void button_led1_setpwm_Click(object sender, EventArgs e)
        {
            // Sends the track bar's integer value, which the designer limits to 0 to 100, whatever
            // the text box currently shows.
            rawContent = of.MivanexFusion_IlluminationSetPercentage("PFABUSLED1.IIlluminate.SetProperty", 0, trackBar_led1_pwm.Value, out ecode);
            if (ecode != HttpStatusCode.OK)
            {
                listBox_output.Items.Add(String.Format("HTTP Status Code returned: {0}", ecode));
            }
            else
            {
                listBox_output.Items.Add("Raw Response >> " + rawContent);
                TryToDeserializeContent(rawContent, out myContent);
                DisplayResults(myContent);
            }
            refreshListBox(listBox_output);
        }
        //Call the Motor Move Relative functions for Motor 1
        private void button_motormoveup_Click(object sender, EventArgs e)
        {
            // The designer limits this value to 0 to 2000 with three decimal places, so the cast
            // to float gives a non-negative distance.
            float val = (float)numericUpDown_move_um.Value;
            rawContent = of.MivanexFusion_MotorMoveRelative("PFABUSMotor1.IMotion.MoveDistanceUm", 0, val, out ecode);
            if (ecode != HttpStatusCode.OK)
            {
                listBox_output.Items.Add(String.Format("HTTP Status Code returned: {0}", ecode));
            }
            else
            {
                listBox_output.Items.Add("Raw Response >> " + rawContent);
                TryToDeserializeContent(rawContent, out myContent);
                DisplayResults(myContent);
            }
            refreshListBox(listBox_output);
        }
        //Call the Motor Move Relative functions for Motor 1
        private void button_motormovedown_Click(object sender, EventArgs e)
        {
            float val = (float)numericUpDown_move_um.Value;
            // Down reuses the same command with the sign flipped; for example, 150.000 is sent as
            // -150.
            rawContent = of.MivanexFusion_MotorMoveRelative("PFABUSMotor1.IMotion.MoveDistanceUm", 0, -val, out ecode);
            if (ecode != HttpStatusCode.OK)
            {
                listBox_output.Items.Add(String.Format("HTTP Status Code returned: {0}", ecode));
            }
            else
            {
                listBox_output.Items.Add("Raw Response >> " + rawContent);
                TryToDeserializeContent(rawContent, out myContent);
                DisplayResults(myContent);
            }
            refreshListBox(listBox_output);
        }

        //USER INTERFACE HELPERS
        // 1/ Convert comma or dot in current CultureInfo decimalSymbol - use only on NumericUpDown objects.
        private void numeric_updown_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only period and comma keys are rewritten, and every other key passes through
            // unchanged.
            if (e.KeyChar.Equals('.') || e.KeyChar.Equals(',')) // Check for a Period.
            {
                // Uses the first character of the current culture's separator, so under a culture
                // whose separator is a comma, typing '.' inserts ','.
                e.KeyChar = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray()[0];
 
            }
        }
        // 2/ Monitor controller status periodically 
        private void timer1_Tick(object sender, EventArgs e)
        {
            // The timer is enabled in the designer at 1000 ms, so ticks start at once; this flag
            // alone decides whether they do work.
            if (bPeriodicStatusEnable)
            {
                //Check the System connection First 
                rawContent = of.MivanexFusion_GetStatus("System.ISystem.GetStatus", out ecode);
                if (ecode != HttpStatusCode.OK)
                {
                    listBox_output.Items.Add(String.Format("HTTP Status Code returned: {0} - Check Server status", ecode));
                    listBox_output.Items.Add("Restart this application once Server is restored ... ");
                    iTickFailCounter++;
                    // Counting from 0, the fourth failed tick makes the counter 4, which turns off
                    // periodic status for good.
                    if (iTickFailCounter > 3)
                    {
                        bPeriodicStatusEnable = false;
                        return;
                    }
                }
                else
                {
                    //Find the Focusing Lens Motor current position attribute ( Focus, Zoom, Curvature)
                    rawContent = of.MivanexFusion_MotorGetCurrentPosition("PFABUSMotor1.IMotion.GetProperty", 0, out ecode);
                    if (ecode != HttpStatusCode.OK)
                    {
                        listBox_output.Items.Add(String.Format("HTTP Status Code returned: {0}", ecode));
                    }
                    else
                    {
                        TryToDeserializeContent(rawContent, out myContent);
                        string value;
                        // A missing key leaves the position box showing its previous text.
                        if (FindDataInContent(myContent, "floatCurrentAbsPositionUm", out value))
                        {
                            // Parsed with the en-US culture so a dot is always read as the decimal
                            // point regardless of the PC's settings; "12.5" is shown as "12.500".
                            float fval = float.Parse(value, CultureInfo.GetCultureInfo("en-US"));
                            textBox_motor_current_pos.Text = string.Format("{0:F3}", fval);
                        }
                    }
                }
            }
        }
    }
}
