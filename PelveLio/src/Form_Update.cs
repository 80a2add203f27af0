/*
 * Connects to a controller over a serial port, a TCP/IP address or a named pipe, identifies it,
 * checks a chosen MCS or HEX firmware file against it, and then programs and verifies its flash.
 * The constructor reads two embedded text resources and, for a console launch, connects at once.
 * TryConnect probes the ASCII link, then Modbus at 9600, then Modbus at 115200, and ConnectToPort
 * reads the part number and firmware version to settle m_eControllerType. EnableUpdate opens the
 * file and enables button_update only when part numbers and versions agree with the device.
 * ButtonUpdateClick runs UpdateProcedure on a pool thread: jump to the gold image, raise the
 * baudrate, ProgramControllerFlash, VerifyControllerFlash, then jump back to the field image. The
 * two link objects, the controller type and the gold-image flag are form state shared by all of
 * these steps, and DisconnectConsole resets the last two.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Net;


namespace PelveLio
{
    /// <summary>
    /// One form holds both the UI and the update logic, and each device call goes through either
    /// _GALTEZA_Common or _GALTEZA_Serial_ASCII.
    /// </summary>
    public class Form_Update : Form
    {
        /// <summary>
        /// True when the constructor got a port argument other than "Default". The form then
        /// connects by itself, matches the argument against the listed ports, and closes itself
        /// after an update or a failed connection.
        /// </summary>
        private bool bLaunchedFromConsole = false;

        /// <summary>
        /// TryConnect sets this from the link that answered, and ConnectToPort refines it from the
        /// firmware read. EnableUpdate and ReadSWEEPROMValue depend on it, and DisconnectConsole
        /// puts it back to E_UNKOWN.
        /// </summary>
        private ECONTROLLER m_eControllerType = ECONTROLLER.E_UNKOWN;
        /// <summary>
        /// Set for a console argument that neither starts with "COM" nor parses as an IP address.
        /// It is passed to the Modbus object's constructor, makes TryConnect build a pipe name, and
        /// keeps UpdateProcedure from changing the baudrate.
        /// </summary>
        private bool bUsingPipe = false;
        /// <summary>
        /// Taken from the first six characters of the bitstream reply, or from characters 3 to 8 of
        /// the ASCII "VR;" reply. EnableUpdate compares it with the file's part numbers on the
        /// non-Modbus path.
        /// </summary>
        private int m_iDeviceBitstreamPartNumber = 0;
        /// <summary>
        /// Holds the three characters that follow the part number in the bitstream reply. It stays
        /// empty after an ASCII connection, which changes how the bitstream label is formatted.
        /// </summary>
        private string m_sDeviceBitstreamVersion = "";
        /// <summary>
        /// Set to true only by EnableUpdate, when the device part number matches the file's
        /// gold-image number. UpdateProcedure then skips the jump to the gold image, and the
        /// confirmation text warns of a damaged field image.
        /// </summary>
        private bool _DeviceBitstreamIsGoldImage = false;
        private int _CompatibleMCSFilename = 0;
        private int _MaxUpdateBaudrate = 0;
        /// <summary>
        /// Filled with every line of the embedded lookup resource in the constructor. A read
        /// failure there shows a message and closes the form.
        /// </summary>
        private List<string> _LookupTableFileString = new List<string>();

        //About the MCS file:
        // -Content is:
        //      address location + address (4 bytes)
        //      data + data (1 byte)
        //      Checksum (1 byte)
        // -First address is 0x0000
        // -Lengths are identically 16 bytes (32 hex)
        // -Address Skip (flash sectors)
        // -Partnumber must be present in <mcs>.txt file
        private MCS_File MCSfile;

        /// <summary>
        /// Modbus link used for identification, EEPROM reads, node scanning and the whole
        /// programming sequence.
        /// </summary>
        private GALTEZA_Common_Modbus _GALTEZA_Common;
        /// <summary>
        /// ASCII link. It is used only to probe with "VR;" and, when ASCII Start is checked, to
        /// send "JUMPC;" before programming.
        /// </summary>
        private GALTEZA_Serial_ASCII _GALTEZA_Serial_ASCII;

        /// <summary>
        /// Owns the two tooltips and is released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox_Connection;
        private System.Windows.Forms.ComboBox comboBox_baudrate;
        private System.Windows.Forms.Label label_SerialPort;
        private System.Windows.Forms.Button button_Connect;
        private System.Windows.Forms.ComboBox comboBox_serialport;
        private System.Windows.Forms.Label label_Baudrate;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.GroupBox groupBox_program;
        private System.Windows.Forms.TextBox textBox_Filename;
        private System.Windows.Forms.Button button_SelectFile;
        private System.Windows.Forms.Label label_progression;
        private System.Windows.Forms.Button button_update;
        private System.Windows.Forms.Label label_filename;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.NumericUpDown numericUpDown_NodeAddress;
        private System.Windows.Forms.Label label_NodeAddress;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scanNodeAddressesToolStripMenuItem;
        private System.ComponentModel.BackgroundWorker backgroundWorker_ScanNodeAddresses;
        private System.Windows.Forms.GroupBox groupBox_settings;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.CheckBox checkBox_SettingsProgram;
        private System.Windows.Forms.CheckBox checkBox_SettingsVerify;
        private System.Windows.Forms.CheckBox checkBox_ASCIIStart;
        private System.Windows.Forms.ToolTip toolTip_NodeAddress;
        private System.Windows.Forms.ToolTip toolTip_ASCIIStart;
        private System.Windows.Forms.Label partNumberName;
        private System.Windows.Forms.Label partNumberValue;
        private System.Windows.Forms.Label firmwareVerName;
        private System.Windows.Forms.Label firmwareVerValue;
        private System.Windows.Forms.Label fileFirmwareVerValue;
        private System.Windows.Forms.Label fileFirmwareVerName;
        private System.Windows.Forms.Label bitSteamPartNumberName;
        private System.Windows.Forms.Label bitStreamPartNumberValue;

        /// <summary>
        /// A comPort of "Default" means a normal launch. Any other value marks a console launch and
        /// is matched against the system serial ports, or treated as a TCP/IP address or pipe name.
        /// modbusId is used only for that console connection.
        /// </summary>
        public Form_Update(String comPort = "Default", byte modbusId = 1)
        {           
            // j and k end up as the indexes of the default serial port and default baudrate. temp
            // collects the lines of init.cfg.
            int i = 0;
            int j = 0;
            int k = 0;
            List<string> temp = new List<string>();

            if (comPort != "Default")
            {
                bLaunchedFromConsole = true;

                // "COM4" or a parsable IP address keeps bUsingPipe false. Anything else, for
                // example "host,2", is taken as pipe syntax that TryConnect later splits on the
                // comma.
                if ((comPort.Substring(0, 3) != "COM") && (!IPAddress.TryParse(comPort, out _)))
                {
                    bUsingPipe = true;
                }
            }

            // Registered before InitializeComponent and before GALTEZA_Common_Modbus is built, so a
            // request for NModbus4 is served from the embedded resource. Every failed resolve
            // receives that same assembly image.
            AppDomain.CurrentDomain.AssemblyResolve += (s, a) =>
            {
                byte[] assemblyData = null;
                // The resource name is built from the namespace. Renaming the namespace or moving
                // the DLL out of Resources makes GetManifestResourceStream return null.
                string assemblyPath = GetType().Namespace + ".Resources.NModbus4.dll";
 
                using (System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyPath))
                {
                    // The buffer is sized from the stream length, so the embedded DLL is read in
                    // one call and loaded from bytes rather than from a file path.
                    assemblyData = new byte[stream.Length];
                    stream.Read(assemblyData, 0, (int)stream.Length);

                    return System.Reflection.Assembly.Load(assemblyData);
                }
            };

            //Initialize
            InitializeComponent();

            //Default visibility of frequently used components
            groupBox_program.Visible = false;
            // These controls appear only after ConnectToPort succeeds, and DisconnectConsole hides
            // the same set again.
            textBox_Filename.Visible = false;
            label_filename.Visible = false;
            button_SelectFile.Visible = false;
            linkLabel1.Visible = false;
            button_update.Visible = false;
            progressBar1.Visible = false;
            label_progression.Visible = false;
            fileFirmwareVerName.Visible = false;
            fileFirmwareVerValue.Visible = false;
            firmwareVerName.Visible = false;
            firmwareVerValue.Visible = false;
            bitSteamPartNumberName.Visible = false;
            bitStreamPartNumberValue.Visible = false;
            partNumberName.Visible = false;
            partNumberValue.Visible = false;
            //Settings
            comboBox_baudrate.Enabled = false;
            // The baudrate box and ASCII Start stay disabled. TryConnect writes both from
            // whichever probe answered, not from user input.
            checkBox_ASCIIStart.Enabled = false;
            
            // The pipe flag has to be known by this point because it goes into the Modbus object's
            // constructor.
            _GALTEZA_Common = new GALTEZA_Common_Modbus(bUsingPipe);
            _GALTEZA_Serial_ASCII = new GALTEZA_Serial_ASCII();

            //Read lookup.welrivik resource file
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            try
            {
                // This resource name is fixed text, not built from the namespace. If the resource
                // is absent the stream is null, the StreamReader constructor throws, and the catch
                // reports the file as missing.
                System.IO.Stream lookupfile = assembly.GetManifestResourceStream("PelveLio.Resources.lookup.welrivik");
                System.IO.StreamReader textStreamReader = new System.IO.StreamReader(lookupfile);

                string line;
                // Each line is stored exactly as read, up to the end of the stream.
                while ((line = textStreamReader.ReadLine()) != null)
                {
                    _LookupTableFileString.Add(line);
                }
                lookupfile.Close();
                textStreamReader.Close();
            }
            catch
            {
                MessageBox.Show(this, "lookup.welrivik is missing, application cannot start", "Initialization file missing", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Close();
            }

            try
            {   
                // init.cfg must hold at least three lines, in this order: default port, default
                // baudrate, Modbus node ID. Fewer lines make an index throw, and the catch below
                // reports the file as missing and closes the form.
                System.IO.Stream initfile = assembly.GetManifestResourceStream("PelveLio.Resources.init.cfg");
                System.IO.StreamReader textStreamReader = new System.IO.StreamReader(initfile);

                string line;
                while ((line = textStreamReader.ReadLine()) != null)
                {
                    temp.Add(line);
                }

                //Get default serial port and baudrate
                String defaultSerialPort = temp[0];
                String defaultSerialBaudrate = temp[1];
                String defaultModbusID = temp[2];

                //Refresh serial ports on system
                comboBox_serialport.Items.Clear();
                // j keeps the index of the last port that matches, and with no match it stays 0,
                // so the first listed port is selected. For a console launch the match ignores
                // case, so "com3" selects "COM3".
                for (i = 0; i < System.IO.Ports.SerialPort.GetPortNames().Length; i++)
                {
                    comboBox_serialport.Items.Add(System.IO.Ports.SerialPort.GetPortNames()[i]);

                    if (bLaunchedFromConsole)
                    {
                        //If called by console secondary argument sets the serial port
                        if (comPort.Equals((String)comboBox_serialport.Items[i], StringComparison.OrdinalIgnoreCase))
                        {
                            j = i;
                        }
                    }
                    else if (System.IO.Ports.SerialPort.GetPortNames()[i] == defaultSerialPort)
                    {
                        j = i;
                    }
                }

                if (bUsingPipe)
                {
                    // For a pipe the combo shows "Server" instead of selecting an entry, because
                    // the pipe name is not among the system serial ports.
                    comboBox_serialport.Text = "Server";
                }
                else
                {
                    //Uses default or user provided value in console
                    comboBox_serialport.SelectedIndex = j;
                }
                
                //Default baudrate
                for (i = 0; i < comboBox_baudrate.Items.Count; i++)
                {
                    if ((String)comboBox_baudrate.Items[i] == defaultSerialBaudrate)
                    {
                        k = i;
                    }
                }
                // The baudrate items are "115200", "19200" and "9600", in that order. If init.cfg
                // names another rate, k stays 0 and 115200 is selected.
                comboBox_baudrate.SelectedIndex = k;

                //Modbus node address used in USB serial simulator
                numericUpDown_NodeAddress.Value = Convert.ToDecimal(defaultModbusID);

                //tooltips
                toolTip_NodeAddress.SetToolTip(label_NodeAddress, "Modbus node address of the device. Also using in ASCII start mode.");
                toolTip_NodeAddress.SetToolTip(numericUpDown_NodeAddress, "Modbus node address of the device. Also using in ASCII start mode.");
                toolTip_ASCIIStart.SetToolTip(checkBox_ASCIIStart, "Initiate ASCII command on the field image. Modbus protocol is still used during the update process.");

                initfile.Close();
                textStreamReader.Close();
            }
            catch
            {
                MessageBox.Show(this, "init.cfg is missing, application cannot start", "Initialization file missing", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Close();
            }

            if (bLaunchedFromConsole)
            {
                // A console launch connects straight away, using the node ID from the command line
                // rather than the one from init.cfg.
                ConnectToPort(comPort, 115200, modbusId);
            }
        }

        /// <summary>
        /// Asks before scanning because the scan walks the link through every node address. The
        /// worker starts only on OK.
        /// </summary>
        private void scanNodeAddressesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult answer = MessageBox.Show(this,
                "Every node address will be tested. Make sure the baudrate is correct. This may take a few minutes. \r\n" +
                "Are you sure ?",
                "Node address detection",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Exclamation);

            if (answer == DialogResult.OK)
                backgroundWorker_ScanNodeAddresses.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread, so every control access is marshalled with Invoke.
        /// Each address from 1 to 255 gets a Connect, a bitstream-version request and a Disconnect,
        /// all run on the UI thread, and the first address with a non-empty reply ends the scan.
        /// Meanwhile button_update is relabelled "Stop", and ButtonUpdateClick maps that text to
        /// CancelAsync.
        /// </summary>
        private void backgroundWorker_ScanNodeAddresses_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int NodeAddressDetected = 0;
            Cursor.Current = Cursors.WaitCursor;

            //Control visibilty in main thread
            //Need to use invoke otherwise UI controls cannot be updated
            Invoke(new MethodInvoker(delegate () { groupBox_program.Visible = true; }));
            Invoke(new MethodInvoker(delegate () { progressBar1.Visible = true; }));
            Invoke(new MethodInvoker(delegate () { label_progression.Visible = true; }));

            // The bar runs from 1 to 255, one step per address that stays silent.
            Invoke(new MethodInvoker(delegate () { progressBar1.Minimum = 1;  }));
            Invoke(new MethodInvoker(delegate () { progressBar1.Value = progressBar1.Minimum; }));
            Invoke(new MethodInvoker(delegate () { progressBar1.Maximum = 255; }));
            Invoke(new MethodInvoker(delegate () { button_update.Visible = true; }));
            Invoke(new MethodInvoker(delegate () { button_update.Enabled = true; }));
            Invoke(new MethodInvoker(delegate () { button_update.Text = "Stop"; }));

            // A 100 ms read timeout keeps silent addresses cheap. 255 silent addresses cost about
            // 25.5 s of waiting, against about 127.5 s at the 500 ms restored after the loop.
            _GALTEZA_Common.modbus_rtu_ReadTimeout = 100;

            for (int i = 1; i <= 255; i++)
            {
                // Cancellation is checked only between addresses, so a Stop click takes effect
                // once the current probe has finished.
                if (backgroundWorker_ScanNodeAddresses.CancellationPending)
                {
                    e.Cancel = true;
                    Invoke(new MethodInvoker(delegate () { label_progression.Text = string.Format("Node detection cancelled"); }));
                    Invoke(new MethodInvoker(delegate () { toolStripStatusLabel1.Text = string.Format("Node detection cancelled"); }));
                    Invoke(new MethodInvoker(delegate () { button_update.Visible = false; }));
                    Invoke(new MethodInvoker(delegate () { button_update.Enabled = false; }));
                    return;
                }

                // The port and baudrate are read from the combos each time, so a wrong baudrate
                // makes every address look silent.
                Invoke(new MethodInvoker(delegate () { _GALTEZA_Common.Connect(comboBox_serialport.SelectedItem.ToString(), Convert.ToInt32(comboBox_baudrate.SelectedItem.ToString()), (byte)i); }));
                Invoke(new MethodInvoker(delegate () 
                {
                    // Any non-empty bitstream reply counts as a device at this address. Invoke
                    // blocks until the delegate returns, so i and NodeAddressDetected are
                    // consistent before the loop moves on.
                    if (_GALTEZA_Common.GetBitstreamVersion() != "")
                    {
                        NodeAddressDetected = i;
                    }
                        
                    _GALTEZA_Common.Disconnect(); 
                }));

                // Address 0 is never probed, so 0 can stand for "nothing found".
                if (NodeAddressDetected != 0)
                {
                    break;
                }

                Invoke(new MethodInvoker(delegate () { progressBar1.Increment(1); }));
                Invoke(new MethodInvoker(delegate () { label_progression.Text = string.Format("Checking Node: {0}/{1}", i, 255); }));
            }


            // Still 0 here means all 255 addresses stayed silent.
            if (NodeAddressDetected == 0)
            {
                Invoke(new MethodInvoker(delegate () { label_progression.Text = string.Format("No Node Detected"); }));
                Invoke(new MethodInvoker(delegate () { toolStripStatusLabel1.Text = string.Format("No Node Detected"); }));
            }
            else
            {
                Invoke(new MethodInvoker(delegate () { label_progression.Text = string.Format("Node detected = {0}", NodeAddressDetected); }));
                Invoke(new MethodInvoker(delegate () { toolStripStatusLabel1.Text = string.Format("Node detected = {0}", NodeAddressDetected); }));
            }

            // Puts back the normal read timeout after a scan that ran to the end.
            _GALTEZA_Common.modbus_rtu_ReadTimeout = 500;
                
            Invoke(new MethodInvoker(delegate () { progressBar1.Value = progressBar1.Maximum; }));
            Invoke(new MethodInvoker(delegate () { button_update.Visible = false; }));
            Invoke(new MethodInvoker(delegate () { button_update.Enabled = false; }));
            

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Pairs a percentage with a message text.
        /// </summary>
        class FirmwareProgress
        {
            public int iPercentage { get; set; }
            public string sMessage { get; set; }
            public FirmwareProgress(int iPercentage, string sMessage)
            {
                this.iPercentage = iPercentage;
                this.sMessage = sMessage;
            }
        }

        /// <summary>
        /// Tries three paths in order and stops at the first that answers: the ASCII link at 9600,
        /// Modbus at 9600, then Modbus at 115200 over the port or a pipe. Each success records the
        /// part number, bitstream version and controller type, and writes the detected baudrate and
        /// ASCII Start state into the disabled controls. Returns false when all three fail.
        /// </summary>
        private bool TryConnect(String comPort, byte node)
        {
            String sData;
            bool bReturnValue = false;
           
            // Cleared first so a failed probe cannot leave values behind from an earlier
            // connection.
            m_iDeviceBitstreamPartNumber = 0;
            m_sDeviceBitstreamVersion = "";

            for (int i = 0; i < 3; i++)
            {
                //Try ASCII COM port access
                try
                {
                
                    // A Connect that returns false without throwing falls through to break. Only
                    // exceptions lead to another of the three attempts.
                    if (_GALTEZA_Serial_ASCII.Connect(comPort, 9600) == true)
                    {
                        _GALTEZA_Serial_ASCII.SendCommand("VR;", out sData);

                        // Characters 3 to 8 of the reply are read as the part number. A short or
                        // non-numeric reply throws and is handled like a failed connection, so the
                        // attempt is retried.
                        m_iDeviceBitstreamPartNumber = Convert.ToInt32(sData.Substring(3, 6));

                        bReturnValue = true;

                        //Coming from ASCII serial
                        checkBox_ASCIIStart.Checked = true;
                        comboBox_baudrate.Text = "9600";
                    }
                }
                catch (Exception) // can't connect, it's nomally ok
                {
                    _GALTEZA_Serial_ASCII.Disconnect();
                    bReturnValue = false;
                    continue;
                }
                break;
            }

            if (!bReturnValue)
            {
                //ASCII connect failed, try HPLED/MLC encapsulated MODBUS COM port access
                try
                {
                    // The 9600 Modbus probe uses the chosen node address, and the controller type
                    // then depends on whether the link reports TCP/IP.
                    if (_GALTEZA_Common.Connect(comPort, 9600, node) == true)
                    {
                        // The bitstream string carries the part number in its first six characters
                        // and a three-character version after it. For example, "123456007" gives
                        // part number 123456 and version "007".
                        m_iDeviceBitstreamPartNumber = Convert.ToInt32(_GALTEZA_Common.GetBitstreamVersion().Substring(0, 6));
                        m_sDeviceBitstreamVersion = _GALTEZA_Common.GetBitstreamVersion().Substring(6, 3);

                        checkBox_ASCIIStart.Checked = false;
                        comboBox_baudrate.Text = "9600";
                        bReturnValue = true;

                        m_eControllerType = ECONTROLLER.E_HPLED;

                        // A TCP/IP link is classed as MLC and a serial link as HPLED.
                        // ConnectToPort keeps HPLED as it is but re-derives MLC from the firmware
                        // read.
                        if (!_GALTEZA_Common.IsTCPIP())
                        {
                            m_eControllerType = ECONTROLLER.E_HPLED;
                        }
                        else
                        {
                            m_eControllerType = ECONTROLLER.E_MLC;
                        }

                        
                    }
                }
                catch (Exception) // can't connect, it's nomally ok
                {
                    // Any exception, including a short bitstream reply, counts as no device on
                    // this path, and the link is closed before the next path is tried.
                    _GALTEZA_Common.Disconnect();
                    bReturnValue = false;
                }
            }

            if (!bReturnValue)
            {
                try
                {
                    if (bUsingPipe)
                    {
                        // The pipe argument is split on a comma. The part before it is the host,
                        // and the part after it is appended to a fixed pipe name, so "host,2" ends
                        // with "2". Without a comma, split[1] throws and the probe counts as
                        // failed.
                        String[] split = comPort.Split(new Char[] { ',' });
                        String comPort2 = split[0] + "\\pipe\\MivanexFusionPipe" + split[1];
                        //Try MODBUS RTU direct serial port access
                        if (_GALTEZA_Common.Connect(comPort2, 115200, node) == true)
                        {
                            m_iDeviceBitstreamPartNumber = Convert.ToInt32(_GALTEZA_Common.GetBitstreamVersion().Substring(0, 6));
                            m_sDeviceBitstreamVersion = _GALTEZA_Common.GetBitstreamVersion().Substring(6, 3);

                            checkBox_ASCIIStart.Checked = false;
                            comboBox_baudrate.Text = "115200";

                            // Direct access at 115200 is classed E_COMMON until ConnectToPort
                            // confirms or changes it from the firmware read.
                            m_eControllerType = ECONTROLLER.E_COMMON;
                            bReturnValue = true;
                        }
                    }
                    else
                    {
                        //Try MODBUS RTU direct serial port access
                        if (_GALTEZA_Common.Connect(comPort, 115200, node) == true)
                        {
                            m_iDeviceBitstreamPartNumber = Convert.ToInt32(_GALTEZA_Common.GetBitstreamVersion().Substring(0, 6));
                            m_sDeviceBitstreamVersion = _GALTEZA_Common.GetBitstreamVersion().Substring(6, 3);

                            checkBox_ASCIIStart.Checked = false;
                            comboBox_baudrate.Text = "115200";

                            m_eControllerType = ECONTROLLER.E_COMMON;
                            bReturnValue = true;
                        }
                    }
                    
                }
                catch (Exception) // can't connect, it's nomally ok
                {
                    _GALTEZA_Common.Disconnect();
                    bReturnValue = false;
                }
            }

            return bReturnValue;
        }

        /// <summary>
        /// Connects through TryConnect, then shows the programming controls and fills the
        /// part-number, bitstream and firmware labels. For controllers that are neither ASCII nor
        /// HPLED, it also settles m_eControllerType by trying each family's EEPROM layout. The
        /// Connect button becomes "Disconnect" at the end.
        /// </summary>
        private void ConnectToPort(String comPort, int baudrate, byte node)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                textBox_Filename.Text = "";

                //Connect
                if (TryConnect(comPort, node) == false)
                {
                    // A failed probe shows the checklist and resets the UI. For a console launch
                    // it also closes the form.
                    DisconnectOnError();
                    return;
                }

                //Check if field image is detected in the device, otherwise show gold image detected
                if (_DeviceBitstreamIsGoldImage == true)
                {
                    //Report user no firmware detected on field image
                    MessageBox.Show(this, "No field image has been detected. Updating the controller with a wrong file may cause permanent damage to the controller.\r\n\r\n" +
                                          "Please contact WELRIVIK for assistance.", "No Field image detected", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }

                //Connect Progress Report
                toolStripStatusLabel1.Text = string.Format("Connected");
                // The connection settings are locked while connected, and DisconnectConsole
                // unlocks the port and node controls again.
                comboBox_serialport.Enabled = false;
                comboBox_baudrate.Enabled = false;
                numericUpDown_NodeAddress.Enabled = false;
                checkBox_ASCIIStart.Enabled = false;
                groupBox_program.Visible = true;
                textBox_Filename.Visible = true;
                label_filename.Visible = true;
                button_SelectFile.Visible = true;
                linkLabel1.Visible = true;
                // Checking Program fires its CheckedChanged handler, which forces Verify on. The
                // button text is then set explicitly.
                checkBox_SettingsProgram.Checked = true;
                button_update.Text = "Program and Verify";
                button_update.Visible = true;
                progressBar1.Visible = true;
                label_progression.Visible = true;
                scanNodeAddressesToolStripMenuItem.Enabled = false;
                partNumberName.Visible = true;
                partNumberValue.Visible = true;


                bitSteamPartNumberName.Visible = true;
                // Part number and version are joined with no separator, so 123456 and "007" show
                // as "123456007". After an ASCII connection the version is empty and only the part
                // number shows.
                bitStreamPartNumberValue.Text = m_sDeviceBitstreamVersion.Length > 0 ? string.Format("{0}{1}", m_iDeviceBitstreamPartNumber, m_sDeviceBitstreamVersion) : string.Format("{0}", m_iDeviceBitstreamPartNumber);
                bitStreamPartNumberValue.Visible = true;

                firmwareVerName.Visible = true;
                firmwareVerValue.Visible = true;
            }
            catch (Exception)
            {
                DisconnectOnError();
            }


            //Read firmware part number and version
            if (_DeviceBitstreamIsGoldImage)
            {
                partNumberValue.Text = "N/A";
                firmwareVerValue.Text = "N/A";
            }
            else if (checkBox_ASCIIStart.Checked || m_eControllerType == ECONTROLLER.E_HPLED)
            {
                // ASCII and HPLED connections do not read the EEPROM here, so both values show
                // N/A.
                partNumberValue.Text = "N/A";
                firmwareVerValue.Text = "N/A";
            }
            else
            {
                uint nPartNumber;
                uint[] aFwVer;

                int nRet = CheckFWAndPN(ECONTROLLER.E_COMMON, out nPartNumber, out aFwVer);

                m_eControllerType = ECONTROLLER.E_COMMON;
                if (nRet != 0)
                {
                    nRet = CheckFWAndPN(ECONTROLLER.E_MLC, out nPartNumber, out aFwVer);
                    m_eControllerType = ECONTROLLER.E_MLC;
                }

                if (nRet != 0)
                {
                    nRet = CheckFWAndPN(ECONTROLLER.E_FPHPLED, out nPartNumber, out aFwVer);
                    m_eControllerType = ECONTROLLER.E_FPHPLED;
                }

                if (nRet != 0)
                {
                    m_eControllerType = ECONTROLLER.E_UNKOWN;
                }

                partNumberValue.Text = nPartNumber.ToString();
                firmwareVerValue.Text = String.Format("{0}.{1}.{2}.{3}", aFwVer[0], aFwVer[1], aFwVer[2], aFwVer[3]);
            }

            button_Connect.Text = "Disconnect";
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Returns 0 when both EEPROM reads succeed and the first version element is non-zero. It
        /// returns -2 when that element is 0, and -1 when either read throws. The out values are
        /// preset to 0 and a zeroed four-element array, so callers can format them whatever the
        /// result.
        /// </summary>
        private int CheckFWAndPN(ECONTROLLER eControllerType, out uint nPartNumber, out uint[] aFwVer)
        {
            int iRet = 0;

            nPartNumber = 0;
            aFwVer = new uint[4];

            try
            {
                nPartNumber = _GALTEZA_Common.ReadEEPROMPartNumber();
                aFwVer = _GALTEZA_Common.ReadSWEEPROMValue(eControllerType);

                if (aFwVer[0] == 0)
                {
                    iRet = -2;
                }
            }
            catch (Exception)
            {
                iRet = -1;
            }

            return iRet;
        }

        /// <summary>
        /// Shows the troubleshooting list, then closes only the link that matches the ASCII Start
        /// box. It then returns the UI to its disconnected state, and a console launch ends here by
        /// closing the form.
        /// </summary>
        private void DisconnectOnError()
        {
            MessageBox.Show(this, "Unable to connect to the controller, please check the followings:\r\n\r\n" +
                                        " - Power supply is connected\r\n" +
                                        " - Communication cable is connected\r\n" +
                                        " - Serial port is not used by another application\r\n\r\n" +
                                        " - Serial port number is correct\r\n" +
                                        " - Baudrate is correct\r\n" +
                                        " - Node Address is correct\r\n" +
                                        " - ASCII Start is checked if needed\r\n" +
                                        " - Serial port is used by JSON server", "Connection to controller failed", MessageBoxButtons.OK, MessageBoxIcon.Error);

            //Disconnect
            if (checkBox_ASCIIStart.Checked == true)
            {
                _GALTEZA_Serial_ASCII.Disconnect();
            }
            else
            {
                _GALTEZA_Common.Disconnect();
            }

            Cursor.Current = Cursors.Default;

            //Reset console
            DisconnectConsole();

            if (bLaunchedFromConsole)
            {
                Close();
            }
        }

        /// <summary>
        /// Resets form state only: controls go back to their disconnected look, the controller type
        /// returns to E_UNKOWN and the gold-image flag is cleared. Neither link is closed here;
        /// callers close it themselves.
        /// </summary>
        private void DisconnectConsole()
        {
            comboBox_serialport.Enabled = true;
            numericUpDown_NodeAddress.Enabled = true;
            groupBox_program.Visible = false;
            textBox_Filename.Visible = false;
            label_filename.Visible = false;
            button_SelectFile.Visible = false;
            linkLabel1.Visible = false;
            button_update.Visible = false;
            progressBar1.Visible = false;
            label_progression.Visible = false;
            partNumberName.Visible = false;
            partNumberValue.Visible = false;

            bitSteamPartNumberName.Visible = false;
            bitStreamPartNumberValue.Visible = false;

            firmwareVerName.Visible = false;
            firmwareVerValue.Visible = false;
            fileFirmwareVerName.Visible = false;
            fileFirmwareVerValue.Visible = false;
            scanNodeAddressesToolStripMenuItem.Enabled = true;

            button_Connect.Text = "Connect";
            toolStripStatusLabel1.Text = "Disconnected";

            m_eControllerType = ECONTROLLER.E_UNKOWN;
            _DeviceBitstreamIsGoldImage = false;
        }

        /// <summary>
        /// The button text carries the connection state. "Connect" runs ConnectToPort with the
        /// selected port, baudrate and node, and "Disconnect" resets the UI and closes both links.
        /// ButtonUpdateClick calls PerformClick after an update, which lands in the "Disconnect"
        /// branch while connected.
        /// </summary>
        private void button_Connect_Click(object sender, EventArgs e)
        {
            progressBar1.Value = progressBar1.Minimum;
            label_progression.Text = "";

            if (button_Connect.Text == "Connect")
            {
                // The node box is limited to 0 to 255 in InitializeComponent, so Convert.ToByte
                // cannot overflow.
                ConnectToPort(comboBox_serialport.SelectedItem.ToString(), Convert.ToInt32(comboBox_baudrate.SelectedItem.ToString()), Convert.ToByte(numericUpDown_NodeAddress.Value));
            }
            else if (button_Connect.Text == "Disconnect")
            {
                Cursor.Current = Cursors.WaitCursor;

                //Reset console
                DisconnectConsole();

                //Disconnect but allows multiple protocol during update (read user manual)
                _GALTEZA_Serial_ASCII.Disconnect();
                _GALTEZA_Common.Disconnect();

                //Work done
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Both MCS and HEX files go to the same MCS_File parser.
        /// </summary>
        private void button_SelectFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "MCS File|*.mcs|HEX File|*.hex";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                EnableUpdate(openFileDialog);
            }
        }

        /// <summary>
        /// Opens the chosen file and rejects it on open errors or an unparsable gold-image part
        /// number, then runs one of two checks. Controllers identified over Modbus (COMMON, MLC or
        /// FPHPLED, without ASCII Start) must have their EEPROM part number in the file's list, and
        /// then pass a version comparison. All others must have their bitstream part number in that
        /// list, or else equal the gold-image number. button_update is enabled only on a pass, and
        /// MCSfile is what UpdateProcedure later programs.
        /// </summary>
        private void EnableUpdate(OpenFileDialog openFileDialog)
        {
            //Fill in textbox
            textBox_Filename.Text = openFileDialog.FileName;

            //Need to show in text box the end of file name/extension instead of beginning
            textBox_Filename.SelectionStart = textBox_Filename.Text.Length;

            //Open file
            MCSfile = new MCS_File();
            // Open returns -1 when required fields are absent and -2 when the content is corrupt.
            // Any other value is taken as success.
            int err_code = MCSfile.Open(openFileDialog.FileName);

            //Verify if user selected a bootload file instead of fieldimage file
            if (err_code == -1)
            {
                MessageBox.Show(this, "MCS file does not contain necessary fields", "MCS File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_update.Enabled = false;
                return;
            }
            else if (err_code == -2)
            {
                MessageBox.Show(this, "MCS file corrupted", "MCS File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_update.Enabled = false;
                return;
            }
            // Parsed up front because the check at the end compares it with the device bitstream
            // part number.
            if (!int.TryParse(MCSfile.GoldenBitStream, out int mcsGoldenPartNumberValue))
            {
                MessageBox.Show(this, "Parsing issue of part number in gold image part numbers file, please check format. Programming an incompatible file may damage the controller permanently.",
                            "MCS file is not compatible with the controller", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_update.Enabled = false;
                return;
            }

            if (checkBox_ASCIIStart.Checked == false && (m_eControllerType == ECONTROLLER.E_COMMON || m_eControllerType == ECONTROLLER.E_MLC || m_eControllerType == ECONTROLLER.E_FPHPLED))
            {
                fileFirmwareVerName.Visible = true;
                fileFirmwareVerValue.Text = String.Format("{0}.{1}.{2}.{3}", MCSfile.CurrentVersion[0], MCSfile.CurrentVersion[1], MCSfile.CurrentVersion[2], MCSfile.CurrentVersion[3]);
                fileFirmwareVerValue.Visible = true;

                //Verify part number is indeed compatible with the file that is about to be written to the device
                uint deviceHardwarePartNumberValue = _GALTEZA_Common.ReadEEPROMPartNumber();

                bool mcsFilePartNumberIsCompatibleWithHardware = false;
                // The list is scanned in order. An entry that fails to parse before a match aborts
                // the whole check, while entries after a match are never parsed.
                foreach (string mcsFilePartNumber in MCSfile.PartNumbers)
                {
                    if (int.TryParse(mcsFilePartNumber, out int mcsFilePartNumberIntValue))
                    {
                        if (deviceHardwarePartNumberValue == mcsFilePartNumberIntValue)
                        {
                            mcsFilePartNumberIsCompatibleWithHardware = true;
                            button_update.Enabled = true;
                            break;
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, "Parsing issue of part number in part numbers file, please check format. Programming an incompatible file may damage the controller permanently.",
                                "MCS file is not compatible with the controller", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        button_update.Enabled = false;
                        return;
                    }
                }

                if (mcsFilePartNumberIsCompatibleWithHardware == false)
                {
                    // The incompatible file is dropped here, so it is not kept for
                    // UpdateProcedure.
                    MCSfile = null;
                    MessageBox.Show(this, "Controller Part number does not match list of supported part numbers. Programming an incompatible file may damage the controller permanently.",
                                    "MCS file is not compatible with the controller", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    button_update.Enabled = false;
                    return;
                }

                uint[] deviceSoftwareVersionValue = _GALTEZA_Common.ReadSWEEPROMValue(m_eControllerType);

                short deviceAndMCSVersionCompatibility = 0;
                for (int i = 0; i < deviceSoftwareVersionValue.Length; i++)
                {
                    if (deviceSoftwareVersionValue[i] > MCSfile.CurrentVersion[i])
                    {
                        deviceAndMCSVersionCompatibility = -1;
                        break;
                    }
                    else if (deviceSoftwareVersionValue[i] < MCSfile.CurrentVersion[i])
                    {
                        deviceAndMCSVersionCompatibility = 1;
                        break;
                    }
                }

                DialogResult answer;
                if (deviceAndMCSVersionCompatibility < 0)
                {
                    answer = MessageBox.Show(this, "The firmware chosen is older than the firmware currently on the controller, would you like to downgrade controller firmware?", "Firmware Downgrade", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                }
                else if (deviceAndMCSVersionCompatibility == 0)
                {
                    answer = MessageBox.Show(this, "The firmware chosen is the same as the firmware currently on the controller, would you like to update controller firmware?", "Firmware Update", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                }
                else
                {
                    answer = DialogResult.Yes;
                }

                // Only Yes enables the update. No leaves the file loaded but the button disabled.
                button_update.Enabled = (answer == DialogResult.Yes);
                return;
            }

            //Compare with field image or gold image
            fileFirmwareVerName.Visible = true;
            // This path covers ASCII Start, HPLED and unknown controllers. Their check relies on
            // the bitstream part number stored at connect time.
            fileFirmwareVerValue.Text = string.Format("{0}.{1}.{2}.{3}", MCSfile.CurrentVersion[0], MCSfile.CurrentVersion[1], MCSfile.CurrentVersion[2], MCSfile.CurrentVersion[3]);
            fileFirmwareVerValue.Visible = true;
            bool partNumberDetected = false;
            foreach (string mcsPart in MCSfile.PartNumbers)
            {
                if (int.TryParse(mcsPart, out int mcsFileUpdatePartNumberInt))
                {
                    if (mcsFileUpdatePartNumberInt == m_iDeviceBitstreamPartNumber)
                    {
                        partNumberDetected = true;
                        break;
                    }
                }
                else
                {
                    MessageBox.Show(this, "Parsing issue of part number in part numbers file, please check format. Programming an incompatible file may damage the controller permanently.",
                        "MCS file is not compatible with the controller", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    button_update.Enabled = false;
                    return;
                }
                
            }

            // A direct match takes priority. The gold-image number is considered only when no
            // listed number matches, and a hit sets _DeviceBitstreamIsGoldImage, so
            // UpdateProcedure skips the jump to the gold image.
            if (partNumberDetected)
            {
                button_update.Enabled = true;
            }
            else if (mcsGoldenPartNumberValue == m_iDeviceBitstreamPartNumber)
            {
                MessageBox.Show(this, "No Field image detected, connected to gold image", "Gold Image Bitstream", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                button_update.Enabled = true;
                _DeviceBitstreamIsGoldImage = true;
            }
            else
            {
                MessageBox.Show(this, "Bitstream part number does not match. Programming an incompatible file may damage the controller permanently.",
                        "MCS file is not compatible with the controller", MessageBoxButtons.OK, MessageBoxIcon.Error);
                button_update.Enabled = false;
            }
        }

        /// <summary>
        /// Runs on a pool thread started by ButtonUpdateClick, so dialogs go through Invoke and
        /// progress goes through the IProgress objects. The steps are: pad the file into 128-byte
        /// blocks, move the controller into the gold image unless it already runs there, raise the
        /// baudrate to the file's maximum, program, verify, unlock, and jump to the field image.
        /// Any exception, including a verification failure, stops the sequence there and shows a
        /// power-cycle message, and the field-image jump is then not made.
        /// </summary>
        private void UpdateProcedure(IProgress<int> progressPct, IProgress<string> progressMsg)
        {
            int ErrCode;
            // This is the node used after the baudrate change. It stays 1 when the device is
            // already in the gold image or after an ASCII start; otherwise JumpToGoldimage reports
            // which node answered.
            int nGoldImageNode = 1;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                //Adapt the object MCSFile for programming.  Fill with "0xFF". Until this point, MCSFile.Data contains only valid data.
                ErrCode = MCSfile.ToMemoryBlock(128);
                // A non-zero result from ToMemoryBlock skips every device step and only reports
                // the code.
                if (ErrCode == 0)
                {
                    if (_DeviceBitstreamIsGoldImage == false)
                    {
                        if (checkBox_ASCIIStart.Checked)
                        {
                            string szAnswer;
                            // Need to jump back to 9600 baudrate first to be compatible with max baudrate of 9600 used for goldimage
                            _GALTEZA_Serial_ASCII.SendCommand("JUMPC;", out szAnswer);
                            _GALTEZA_Serial_ASCII.Disconnect();
                            // Waits 1.5 s after the jump command and the ASCII disconnect, then
                            // the Modbus link opens the same port at 115200 on node 1.
                            Thread.Sleep(1500);

                            // Connect in 115200 baudrate and node address 1, no other behaviour possible so far with init script
                            _GALTEZA_Common.Connect(comboBox_serialport.SelectedItem.ToString(), 115200, 1);
                        }
                        else
                        {
                            JumpToGoldimage(out nGoldImageNode);
                        }
                    }

                    // The result is discarded. A reply shorter than six characters, or not
                    // numeric, throws here and stops the update before any flash is touched.
                    Convert.ToInt32(_GALTEZA_Common.GetBitstreamVersion().Substring(0, 6));

                    //Set new baudrate
                    if ((_GALTEZA_Common.GetModbusBaudrate() != MCSfile.MaxBaudRate) && (bUsingPipe == false))
                    {
                        // The controller is given the new rate first, then the link is reopened at
                        // that rate with the node found above. Over a pipe the rate is left
                        // unchanged.
                        _GALTEZA_Common.SetModbusBaudrate(MCSfile.MaxBaudRate);
                        _GALTEZA_Common.Disconnect();
                        _GALTEZA_Common.Connect(_GALTEZA_Common.SerialCOMPort, MCSfile.MaxBaudRate, (byte)nGoldImageNode);
                        // Reads and writes get 5 s timeouts for the block transfers that follow.
                        _GALTEZA_Common.SetReadTimeout(5000);
                        _GALTEZA_Common.SetWriteTimeout(5000);
                    }

                    //Program controller flash memory
                    if (checkBox_SettingsProgram.Checked == true)
                    {
                        // Programming comes before verification, because verification reads back
                        // the blocks just written.
                        ProgramControllerFlash();
                    }

                    //Verify controller flash memory
                    if (checkBox_SettingsVerify.Checked == true)
                    {
                        VerifyControllerFlash();
                    }

                    //Unlock sequence for finalize
                    _GALTEZA_Common.Update_Unlock();

                    //Jump to Field image
                    JumpToFieldimage();
                    // Reached only when every step above returned without throwing.
                    progressMsg.Report("Programming successful. You can now close the application.");
                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        MessageBox.Show(this, "Controller flash memory has been programmed and verified successfully. Field image has been loaded", "Update successful", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }));
                    //Reset progressbar
                    progressPct.Report(progressBar1.Minimum);
                }
                else
                {
                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        MessageBox.Show(this, String.Format("ToMemoryBlock Error {0}", ErrCode), "");
                    }));
                    button_update.Enabled = false;
                }

                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                this.Invoke(new MethodInvoker(delegate () 
                {
                    MessageBox.Show(this, string.Format("{0}\r\nPlease power cycle and try again", ex.Message), "Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The button has two roles. During a node scan its text is "Stop" and a click cancels the
        /// worker; otherwise it asks for confirmation and runs UpdateProcedure. The Progress
        /// objects are created here on the UI thread, so their callbacks run on the UI thread even
        /// though reports come from the pool thread. Afterwards the Connect button is clicked to
        /// disconnect, and a console launch closes the form.
        /// </summary>
        private async void ButtonUpdateClick(object sender, EventArgs e)
        {
            string sConfirmationMessage;
            if (button_update.Text == "Stop")
            {
                backgroundWorker_ScanNodeAddresses.CancelAsync();
            }
            else
            {
                if (_DeviceBitstreamIsGoldImage)
                {
                    sConfirmationMessage = "Damaged Controller Field Image Detected!. Updating the controller with a wrong file may cause permanent damage to the controller.";
                }
                else
                {
                    sConfirmationMessage = "Please confirm before updating the controller. This operation may take a few minutes. The operation cannot be cancelled.";
                }

                // Progress report object to handle progress bar
                var progressbar = new Progress<int>(value =>
                {
                    progressBar1.Value = value;
                });

                // Progress report object to handle progress message
                var progresslbl = new Progress<string>(msg =>
                {
                    label_progression.Text = msg;
                });


                DialogResult answer = MessageBox.Show(this,
                    sConfirmationMessage,
                    "Update confirmation",
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Exclamation);

                if (answer == DialogResult.OK)
                {
                    try
                    {
                        // Disabled first so another click cannot start a second update while the
                        // task runs.
                        button_update.Enabled = false;
                        // to await a void method, we use a task
                        await Task.Run(() => UpdateProcedure(progressbar, progresslbl));
                        // PerformClick on "Disconnect" resets the UI and closes both links, so a
                        // new connection is needed before the next update.
                        button_Connect.PerformClick();

                    }
                    catch(Exception)
                    {
                        button_Connect.PerformClick();
                    }

                    if (bLaunchedFromConsole)
                    {
                        Close();
                    }
                }
            }

        }

        /// <summary>
        /// Sends each block with Update_ProgramData, between Update_Unlock/Update_Start and
        /// Update_Finished. The first 512 blocks are first written as 128 bytes of 0xFF, and get
        /// their real data only after all later blocks are written. With 128-byte blocks, 512
        /// blocks cover the first 65,536 bytes (512 × 128). A file with fewer than 512 blocks has
        /// every block blanked first and then written with data.
        /// </summary>
        private void ProgramControllerFlash()
        {
            List<byte> emptyBlock = new List<byte>();
            int i = 0;
            int MCSFileDataCount = MCSfile.AddressArray.Count;

            label_progression.Invoke(new MethodInvoker(delegate () { label_progression.Text = "Programming..."; }));

            //Create empty block of 128 in following case : HPLED controller using MLC field image and MCS file of lower size than 4kb
            //Package programming must be 4kbytes, the rest is filled with 0xFF
            for (i = 0; i < 128; i++)
            {
                // 128 bytes, the same block size ToMemoryBlock(128) produced.
                emptyBlock.Add(0xFF);
            }

            //Only continue if unlock isn't rejected
            _GALTEZA_Common.Update_Unlock();
            _GALTEZA_Common.Update_Start();

            // The bar runs from 0 to the block count, and Value = i + 1 reaches Maximum on the
            // last block.
            progressBar1.Invoke(new MethodInvoker(delegate () { progressBar1.Minimum = 0; }));
            progressBar1.Invoke(new MethodInvoker(delegate () { progressBar1.Maximum = MCSFileDataCount; }));


            for (i = 0; i < MCSFileDataCount; i++)
            {
                //GUI Progress
                progressBar1.Invoke(new MethodInvoker(delegate () { progressBar1.Value = i + 1; }));

                //First four packets are identically 0xFF, avoding to waste 16 kbytes on sectors to be erased. Pattern not recognized.
                //Except for HPLED controllers with MLC field image, in which case first package has to be all blank as well
                if (i < 512)
                    _GALTEZA_Common.Update_ProgramData(MCSfile.AddressArray[i], emptyBlock);
                else
                    _GALTEZA_Common.Update_ProgramData(MCSfile.AddressArray[i], MCSfile.DataArray[i]);
            }

            // The second pass writes the real data for the first 512 addresses. The bound check
            // stops it at the block count for short files.
            for (i = 0; i < 512; i++)
            {
                if (i < MCSFileDataCount)
                    _GALTEZA_Common.Update_ProgramData(MCSfile.AddressArray[i], MCSfile.DataArray[i]);
            }

            _GALTEZA_Common.Update_Finished();
        }

        /// <summary>
        /// Reads each block back after Update_Unlock and Verify_Start, compares it byte for byte
        /// with the file, and stops at the first block that differs. A mismatch shows a box and
        /// throws, so UpdateProcedure reports the failure. Only a full match sends Verify_Finished.
        /// </summary>
        private void VerifyControllerFlash()
        {
            int i = 0;
            int j = 0;
            Stopwatch stopwatch = new Stopwatch();
            List<List<byte>> Read_Data = new List<List<byte>>();
            List<byte> temp = new List<byte>();
            Boolean verificationFailed = false;
            int MCSFileDataCount = MCSfile.AddressArray.Count;

            label_progression.Invoke(new MethodInvoker(delegate () { label_progression.Text = "Verifying..."; }));

            _GALTEZA_Common.Update_Unlock();

            //Verify start
            _GALTEZA_Common.Verify_Start();

            //Read back whole flash memory sector by sector
            progressBar1.Invoke(new MethodInvoker(delegate () { progressBar1.Maximum = MCSFileDataCount; }));
            for (i = 0; i < MCSFileDataCount; i++)
            {
                //Progress
                progressBar1.Invoke(new MethodInvoker(delegate () { progressBar1.Value = i + 1; }));

                //Read sector
                temp.Clear();
                stopwatch.Reset();
                stopwatch.Start();
                // The comparison below runs straight after this read, while temp still holds this
                // block's bytes.
                _GALTEZA_Common.Update_ReadData(MCSfile.AddressArray[i], ref temp);
                stopwatch.Stop();

                Read_Data.Add(temp);

                //Compare at once, instead of reading all sectors and then comparing all of them
                for (j = 0; j < MCSfile.DataArray[i].Count; j++)
                {
                    // Only the file's byte count for this block is compared. A mismatch sets the
                    // flag, but the loop still runs to the end of the block.
                    if (MCSfile.DataArray[i][j] != Read_Data[i][j])
                    {
                        verificationFailed = true;
                    }
                }

                if (verificationFailed)
                {
                    MessageBox.Show(this, "Verification failed");
                    break;
                }
            }

            //End by firing ACSII commands VERs and BCKs
            if (!verificationFailed)
            {
                _GALTEZA_Common.Verify_Finished();
            }
            else
            {
                // The update ends as failed: no unlock, no jump to the field image.
                throw new Exception("Verification failed");
            }
        }

        /// <summary>
        /// Records the current node, commands the jump, waits 5 s, then reconnects at 115200 on the
        /// same port and node. If that node gives an empty bitstream reply, the link is reopened at
        /// node 1 instead. nGoldImageNode tells UpdateProcedure which node to use afterwards, and
        /// both paths end with 5 s read and write timeouts.
        /// </summary>
        private void JumpToGoldimage(out int nGoldImageNode)
        {
            // Taken before the jump, so it is the node the field image answered on.
            nGoldImageNode = _GALTEZA_Common.MasterRTU_NodeAddress;

            label_progression.Invoke(new MethodInvoker(delegate () { label_progression.Text = "Switching to programming mode..."; }));

            //Jump to gold image to update the controller
            _GALTEZA_Common.Update_LoadGoldImage();

            //Embedded routine for half-duplex is 1456ms.
            Thread.Sleep(5000);

            //Jump is always realized in 115200 bauds
            //This is done to prevent user mistakes. Better to disconscet completely and jump to 9600 then recconect at 9600 after jump
            _GALTEZA_Common.Disconnect();
            // The rate passed is the enum value BAUDRATE_115200 converted to an int.
            _GALTEZA_Common.Connect(_GALTEZA_Common.SerialCOMPort, Convert.ToInt32(GALTEZA_Common_Modbus.SerialComBaudrateEnum.BAUDRATE_115200), _GALTEZA_Common.MasterRTU_NodeAddress);

            // An empty reply means the previous node got no answer after the jump, so node 1 is
            // tried.
            if (_GALTEZA_Common.GetBitstreamVersion() == "")
            {
                nGoldImageNode = 1;

                // Try node address 1
                _GALTEZA_Common.Disconnect();
                _GALTEZA_Common.Connect(_GALTEZA_Common.SerialCOMPort, Convert.ToInt32(GALTEZA_Common_Modbus.SerialComBaudrateEnum.BAUDRATE_115200), (byte)1);
            }

            //Back to preferences
            _GALTEZA_Common.SetReadTimeout(5000);
            _GALTEZA_Common.SetWriteTimeout(5000);
        }

        /// <summary>
        /// The same jump-and-reconnect sequence, toward the field image and without the node 1
        /// fallback. The link is reopened at 115200 on MasterRTU_NodeAddress.
        /// </summary>
        private void JumpToFieldimage()
        {
            label_progression.Invoke(new MethodInvoker(delegate () { label_progression.Text = "Launching application..."; }));

            //Jump to field image
            _GALTEZA_Common.Update_LoadFieldImage();

            //Embedded routine for half-duplex is 1456ms.
            Thread.Sleep(5000);

            //Jump is always realized in 115200 bauds
            //This is done to prevent user mistakes. Better to disconscet completely and jump to 9600 then recconect at 9600 after jump
            _GALTEZA_Common.Disconnect();
            // MasterRTU_NodeAddress is whatever node the last Connect used, possibly node 1 from
            // the gold-image fallback.
            _GALTEZA_Common.Connect(_GALTEZA_Common.SerialCOMPort, Convert.ToInt32(GALTEZA_Common_Modbus.SerialComBaudrateEnum.BAUDRATE_115200), _GALTEZA_Common.MasterRTU_NodeAddress);

            //Back to preferences
            _GALTEZA_Common.SetReadTimeout(5000);
            _GALTEZA_Common.SetWriteTimeout(5000);
        }

        /// <summary>
        /// Program and Verify are coupled. Checking Program forces Verify on and locks it;
        /// unchecking Program unlocks Verify and leaves a verify-only update.
        /// </summary>
        private void checkBox_SettingsProgram_CheckStateChanged(object sender, EventArgs e)
        {
            if (checkBox_SettingsProgram.Checked == true)
            {
                checkBox_SettingsVerify.Enabled = false;
                checkBox_SettingsVerify.Checked = true;
                // Setting Verify above can run its handler, which writes "Verify". This line runs
                // after it, so the text ends as "Program and Verify".
                button_update.Text = "Program and Verify";
            }
            else
            {
                checkBox_SettingsVerify.Enabled = true;
                button_update.Text = "Verify";
            }
        }

        private void checkBox_SettingsVerify_CheckStateChanged(object sender, EventArgs e)
        {
            // Unchecking is reverted in the else branch, which re-enters this handler with Checked
            // true. Verification therefore always runs.
            if (checkBox_SettingsVerify.Checked == true)
            {
                button_update.Text = "Verify";
            }
            else
            {
                //Always verify
                checkBox_SettingsVerify.Checked = true;
            }
        }

        private void comboBox_protocol_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shown modally, so this form waits until the About dialog closes.
            Form_About formAbout = new Form_About();

            formAbout.ShowDialog();
        }

        private void linkLabel1_Click(object sender, EventArgs e)
        {
            // Also modal, opened from the link shown under the programming settings.
            Form_USBSerialConverterHelp formUSBSerialConverterHelp = new Form_USBSerialConverterHelp();

            formUSBSerialConverterHelp.ShowDialog();
        }

        /// <summary>
        /// Releases the components container, which owns the two tooltips, before the base form is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, wires their event handlers and lays out a window fixed between
        /// 730×410 and 730×510. The baudrate list is ordered 115200, 19200, 9600, so index 0 is the
        /// constructor's fallback. The node box allows 0 to 255, and button_update starts disabled.
        /// The scan worker allows cancellation, which CancelAsync needs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_Update));
            this.groupBox_Connection = new System.Windows.Forms.GroupBox();
            this.checkBox_ASCIIStart = new System.Windows.Forms.CheckBox();
            this.numericUpDown_NodeAddress = new System.Windows.Forms.NumericUpDown();
            this.label_NodeAddress = new System.Windows.Forms.Label();
            this.comboBox_baudrate = new System.Windows.Forms.ComboBox();
            this.label_SerialPort = new System.Windows.Forms.Label();
            this.button_Connect = new System.Windows.Forms.Button();
            this.comboBox_serialport = new System.Windows.Forms.ComboBox();
            this.label_Baudrate = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scanNodeAddressesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox_program = new System.Windows.Forms.GroupBox();
            this.fileFirmwareVerValue = new System.Windows.Forms.Label();
            this.bitStreamPartNumberValue = new System.Windows.Forms.Label();
            this.bitSteamPartNumberName = new System.Windows.Forms.Label();
            this.fileFirmwareVerName = new System.Windows.Forms.Label();
            this.firmwareVerValue = new System.Windows.Forms.Label();
            this.firmwareVerName = new System.Windows.Forms.Label();
            this.partNumberValue = new System.Windows.Forms.Label();
            this.partNumberName = new System.Windows.Forms.Label();
            this.groupBox_settings = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.checkBox_SettingsProgram = new System.Windows.Forms.CheckBox();
            this.checkBox_SettingsVerify = new System.Windows.Forms.CheckBox();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.textBox_Filename = new System.Windows.Forms.TextBox();
            this.button_SelectFile = new System.Windows.Forms.Button();
            this.button_update = new System.Windows.Forms.Button();
            this.label_progression = new System.Windows.Forms.Label();
            this.label_filename = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.backgroundWorker_ScanNodeAddresses = new System.ComponentModel.BackgroundWorker();
            this.toolTip_NodeAddress = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_ASCIIStart = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox_Connection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_NodeAddress)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.groupBox_program.SuspendLayout();
            this.groupBox_settings.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_Connection
            // 
            this.groupBox_Connection.Controls.Add(this.checkBox_ASCIIStart);
            this.groupBox_Connection.Controls.Add(this.numericUpDown_NodeAddress);
            this.groupBox_Connection.Controls.Add(this.label_NodeAddress);
            this.groupBox_Connection.Controls.Add(this.comboBox_baudrate);
            this.groupBox_Connection.Controls.Add(this.label_SerialPort);
            this.groupBox_Connection.Controls.Add(this.button_Connect);
            this.groupBox_Connection.Controls.Add(this.comboBox_serialport);
            this.groupBox_Connection.Controls.Add(this.label_Baudrate);
            this.groupBox_Connection.Location = new System.Drawing.Point(6, 27);
            this.groupBox_Connection.Name = "groupBox_Connection";
            this.groupBox_Connection.Size = new System.Drawing.Size(704, 63);
            this.groupBox_Connection.TabIndex = 16;
            this.groupBox_Connection.TabStop = false;
            this.groupBox_Connection.Text = "Connection";
            // 
            // checkBox_ASCIIStart
            // 
            this.checkBox_ASCIIStart.AutoSize = true;
            this.checkBox_ASCIIStart.Location = new System.Drawing.Point(528, 28);
            this.checkBox_ASCIIStart.Name = "checkBox_ASCIIStart";
            this.checkBox_ASCIIStart.Size = new System.Drawing.Size(78, 17);
            this.checkBox_ASCIIStart.TabIndex = 19;
            this.checkBox_ASCIIStart.Text = "ACSII Start";
            this.checkBox_ASCIIStart.UseVisualStyleBackColor = true;
            // 
            // numericUpDown_NodeAddress
            // 
            this.numericUpDown_NodeAddress.Location = new System.Drawing.Point(462, 27);
            this.numericUpDown_NodeAddress.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericUpDown_NodeAddress.Name = "numericUpDown_NodeAddress";
            this.numericUpDown_NodeAddress.Size = new System.Drawing.Size(48, 20);
            this.numericUpDown_NodeAddress.TabIndex = 18;
            this.numericUpDown_NodeAddress.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label_NodeAddress
            // 
            this.label_NodeAddress.AutoSize = true;
            this.label_NodeAddress.Location = new System.Drawing.Point(380, 29);
            this.label_NodeAddress.Name = "label_NodeAddress";
            this.label_NodeAddress.Size = new System.Drawing.Size(76, 13);
            this.label_NodeAddress.TabIndex = 17;
            this.label_NodeAddress.Text = "Node address:";
            // 
            // comboBox_baudrate
            // 
            this.comboBox_baudrate.FormattingEnabled = true;
            this.comboBox_baudrate.Items.AddRange(new object[] {
            "115200",
            "19200",
            "9600"});
            this.comboBox_baudrate.Location = new System.Drawing.Point(253, 26);
            this.comboBox_baudrate.Name = "comboBox_baudrate";
            this.comboBox_baudrate.Size = new System.Drawing.Size(121, 21);
            this.comboBox_baudrate.TabIndex = 15;
            // 
            // label_SerialPort
            // 
            this.label_SerialPort.AutoSize = true;
            this.label_SerialPort.Location = new System.Drawing.Point(6, 29);
            this.label_SerialPort.Name = "label_SerialPort";
            this.label_SerialPort.Size = new System.Drawing.Size(57, 13);
            this.label_SerialPort.TabIndex = 9;
            this.label_SerialPort.Text = "Serial port:";
            // 
            // button_Connect
            // 
            this.button_Connect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Connect.Location = new System.Drawing.Point(612, 23);
            this.button_Connect.Name = "button_Connect";
            this.button_Connect.Size = new System.Drawing.Size(75, 25);
            this.button_Connect.TabIndex = 14;
            this.button_Connect.Text = "Connect";
            this.button_Connect.UseVisualStyleBackColor = true;
            this.button_Connect.Click += new System.EventHandler(this.button_Connect_Click);
            // 
            // comboBox_serialport
            // 
            this.comboBox_serialport.FormattingEnabled = true;
            this.comboBox_serialport.Location = new System.Drawing.Point(67, 26);
            this.comboBox_serialport.Name = "comboBox_serialport";
            this.comboBox_serialport.Size = new System.Drawing.Size(121, 21);
            this.comboBox_serialport.TabIndex = 13;
            // 
            // label_Baudrate
            // 
            this.label_Baudrate.AutoSize = true;
            this.label_Baudrate.Location = new System.Drawing.Point(194, 29);
            this.label_Baudrate.Name = "label_Baudrate";
            this.label_Baudrate.Size = new System.Drawing.Size(53, 13);
            this.label_Baudrate.TabIndex = 12;
            this.label_Baudrate.Text = "Baudrate:";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 368);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(714, 22);
            this.statusStrip1.TabIndex = 17;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(714, 24);
            this.menuStrip1.TabIndex = 18;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.scanNodeAddressesToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(46, 20);
            this.toolsToolStripMenuItem.Text = "Tools";
            // 
            // scanNodeAddressesToolStripMenuItem
            // 
            this.scanNodeAddressesToolStripMenuItem.Name = "scanNodeAddressesToolStripMenuItem";
            this.scanNodeAddressesToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.scanNodeAddressesToolStripMenuItem.Text = "Scan Node Addresses";
            this.scanNodeAddressesToolStripMenuItem.Click += new System.EventHandler(this.scanNodeAddressesToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // groupBox_program
            // 
            this.groupBox_program.Controls.Add(this.fileFirmwareVerValue);
            this.groupBox_program.Controls.Add(this.bitStreamPartNumberValue);
            this.groupBox_program.Controls.Add(this.bitSteamPartNumberName);
            this.groupBox_program.Controls.Add(this.fileFirmwareVerName);
            this.groupBox_program.Controls.Add(this.firmwareVerValue);
            this.groupBox_program.Controls.Add(this.firmwareVerName);
            this.groupBox_program.Controls.Add(this.partNumberValue);
            this.groupBox_program.Controls.Add(this.partNumberName);
            this.groupBox_program.Controls.Add(this.groupBox_settings);
            this.groupBox_program.Controls.Add(this.linkLabel1);
            this.groupBox_program.Controls.Add(this.textBox_Filename);
            this.groupBox_program.Controls.Add(this.button_SelectFile);
            this.groupBox_program.Controls.Add(this.button_update);
            this.groupBox_program.Controls.Add(this.label_progression);
            this.groupBox_program.Controls.Add(this.label_filename);
            this.groupBox_program.Controls.Add(this.progressBar1);
            this.groupBox_program.Location = new System.Drawing.Point(0, 96);
            this.groupBox_program.Name = "groupBox_program";
            this.groupBox_program.Size = new System.Drawing.Size(710, 269);
            this.groupBox_program.TabIndex = 19;
            this.groupBox_program.TabStop = false;
            this.groupBox_program.Text = "Program File";
            // 
            // fileFirmwareVerValue
            // 
            this.fileFirmwareVerValue.AutoSize = true;
            this.fileFirmwareVerValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fileFirmwareVerValue.Location = new System.Drawing.Point(596, 242);
            this.fileFirmwareVerValue.Name = "fileFirmwareVerValue";
            this.fileFirmwareVerValue.Size = new System.Drawing.Size(111, 13);
            this.fileFirmwareVerValue.TabIndex = 18;
            this.fileFirmwareVerValue.Text = "firmware ver value";
            this.fileFirmwareVerValue.Visible = false;
            // 
            // bitStreamPartNumberValue
            // 
            this.bitStreamPartNumberValue.AutoSize = true;
            this.bitStreamPartNumberValue.Location = new System.Drawing.Point(596, 207);
            this.bitStreamPartNumberValue.Name = "bitStreamPartNumberValue";
            this.bitStreamPartNumberValue.Size = new System.Drawing.Size(108, 13);
            this.bitStreamPartNumberValue.TabIndex = 18;
            this.bitStreamPartNumberValue.Text = "bit stream partnumber";
            // 
            // bitSteamPartNumberName
            // 
            this.bitSteamPartNumberName.AutoSize = true;
            this.bitSteamPartNumberName.Location = new System.Drawing.Point(460, 207);
            this.bitSteamPartNumberName.Name = "bitSteamPartNumberName";
            this.bitSteamPartNumberName.Size = new System.Drawing.Size(115, 13);
            this.bitSteamPartNumberName.TabIndex = 17;
            this.bitSteamPartNumberName.Text = "Bitstream Part Number:";
            // 
            // fileFirmwareVerName
            // 
            this.fileFirmwareVerName.AutoSize = true;
            this.fileFirmwareVerName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fileFirmwareVerName.Location = new System.Drawing.Point(460, 242);
            this.fileFirmwareVerName.Name = "fileFirmwareVerName";
            this.fileFirmwareVerName.Size = new System.Drawing.Size(136, 13);
            this.fileFirmwareVerName.TabIndex = 17;
            this.fileFirmwareVerName.Text = "New Firmware Version:";
            this.fileFirmwareVerName.Visible = false;
            // 
            // firmwareVerValue
            // 
            this.firmwareVerValue.AutoSize = true;
            this.firmwareVerValue.Location = new System.Drawing.Point(596, 225);
            this.firmwareVerValue.Name = "firmwareVerValue";
            this.firmwareVerValue.Size = new System.Drawing.Size(93, 13);
            this.firmwareVerValue.TabIndex = 16;
            this.firmwareVerValue.Text = "firmware ver value";
            this.firmwareVerValue.Visible = false;
            // 
            // firmwareVerName
            // 
            this.firmwareVerName.AutoSize = true;
            this.firmwareVerName.Location = new System.Drawing.Point(460, 225);
            this.firmwareVerName.Name = "firmwareVerName";
            this.firmwareVerName.Size = new System.Drawing.Size(137, 13);
            this.firmwareVerName.TabIndex = 15;
            this.firmwareVerName.Text = "Controller Firmware Version:";
            this.firmwareVerName.Visible = false;
            // 
            // partNumberValue
            // 
            this.partNumberValue.AutoSize = true;
            this.partNumberValue.Location = new System.Drawing.Point(595, 190);
            this.partNumberValue.Name = "partNumberValue";
            this.partNumberValue.Size = new System.Drawing.Size(92, 13);
            this.partNumberValue.TabIndex = 14;
            this.partNumberValue.Text = "part number value";
            this.partNumberValue.Visible = false;
            // 
            // partNumberName
            // 
            this.partNumberName.AutoSize = true;
            this.partNumberName.Location = new System.Drawing.Point(460, 190);
            this.partNumberName.Name = "partNumberName";
            this.partNumberName.Size = new System.Drawing.Size(116, 13);
            this.partNumberName.TabIndex = 13;
            this.partNumberName.Text = "Controller Part Number:";
            this.partNumberName.Visible = false;
            // 
            // groupBox_settings
            // 
            this.groupBox_settings.Controls.Add(this.flowLayoutPanel1);
            this.groupBox_settings.Location = new System.Drawing.Point(9, 104);
            this.groupBox_settings.Name = "groupBox_settings";
            this.groupBox_settings.Size = new System.Drawing.Size(678, 50);
            this.groupBox_settings.TabIndex = 12;
            this.groupBox_settings.TabStop = false;
            this.groupBox_settings.Text = "Settings";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.checkBox_SettingsProgram);
            this.flowLayoutPanel1.Controls.Add(this.checkBox_SettingsVerify);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(672, 31);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // checkBox_SettingsProgram
            // 
            this.checkBox_SettingsProgram.AutoSize = true;
            this.checkBox_SettingsProgram.Location = new System.Drawing.Point(3, 3);
            this.checkBox_SettingsProgram.Name = "checkBox_SettingsProgram";
            this.checkBox_SettingsProgram.Size = new System.Drawing.Size(65, 17);
            this.checkBox_SettingsProgram.TabIndex = 0;
            this.checkBox_SettingsProgram.Text = "Program";
            this.checkBox_SettingsProgram.UseVisualStyleBackColor = true;
            this.checkBox_SettingsProgram.CheckedChanged += new System.EventHandler(this.checkBox_SettingsProgram_CheckStateChanged);
            // 
            // checkBox_SettingsVerify
            // 
            this.checkBox_SettingsVerify.AutoSize = true;
            this.checkBox_SettingsVerify.Location = new System.Drawing.Point(74, 3);
            this.checkBox_SettingsVerify.Name = "checkBox_SettingsVerify";
            this.checkBox_SettingsVerify.Size = new System.Drawing.Size(52, 17);
            this.checkBox_SettingsVerify.TabIndex = 1;
            this.checkBox_SettingsVerify.Text = "Verify";
            this.checkBox_SettingsVerify.UseVisualStyleBackColor = true;
            this.checkBox_SettingsVerify.CheckedChanged += new System.EventHandler(this.checkBox_SettingsVerify_CheckStateChanged);
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(210, 165);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(309, 13);
            this.linkLabel1.TabIndex = 11;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "How to decrease programming time with USB to Serial converter";
            this.linkLabel1.Click += new System.EventHandler(this.linkLabel1_Click);
            // 
            // textBox_Filename
            // 
            this.textBox_Filename.Location = new System.Drawing.Point(66, 19);
            this.textBox_Filename.Name = "textBox_Filename";
            this.textBox_Filename.Size = new System.Drawing.Size(540, 20);
            this.textBox_Filename.TabIndex = 0;
            // 
            // button_SelectFile
            // 
            this.button_SelectFile.Location = new System.Drawing.Point(612, 17);
            this.button_SelectFile.Name = "button_SelectFile";
            this.button_SelectFile.Size = new System.Drawing.Size(75, 25);
            this.button_SelectFile.TabIndex = 1;
            this.button_SelectFile.Text = "Select File";
            this.button_SelectFile.UseVisualStyleBackColor = true;
            this.button_SelectFile.Click += new System.EventHandler(this.button_SelectFile_Click);
            // 
            // button_update
            // 
            this.button_update.Enabled = false;
            this.button_update.Location = new System.Drawing.Point(280, 190);
            this.button_update.Name = "button_update";
            this.button_update.Size = new System.Drawing.Size(150, 50);
            this.button_update.TabIndex = 4;
            this.button_update.Text = "Program and Verify";
            this.button_update.UseVisualStyleBackColor = true;
            this.button_update.Click += new System.EventHandler(this.ButtonUpdateClick);
            // 
            // label_progression
            // 
            this.label_progression.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_progression.Location = new System.Drawing.Point(9, 74);
            this.label_progression.Name = "label_progression";
            this.label_progression.Size = new System.Drawing.Size(678, 27);
            this.label_progression.TabIndex = 7;
            this.label_progression.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label_filename
            // 
            this.label_filename.Location = new System.Drawing.Point(3, 19);
            this.label_filename.Name = "label_filename";
            this.label_filename.Size = new System.Drawing.Size(57, 20);
            this.label_filename.TabIndex = 8;
            this.label_filename.Text = "Filename:";
            this.label_filename.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(9, 48);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(678, 23);
            this.progressBar1.Step = 1;
            this.progressBar1.TabIndex = 6;
            // 
            // backgroundWorker_ScanNodeAddresses
            // 
            this.backgroundWorker_ScanNodeAddresses.WorkerSupportsCancellation = true;
            this.backgroundWorker_ScanNodeAddresses.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_ScanNodeAddresses_DoWork);
            // 
            // Form_Update
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(714, 390);
            this.Controls.Add(this.groupBox_program);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.groupBox_Connection);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(730, 510);
            this.MinimumSize = new System.Drawing.Size(730, 410);
            this.Name = "Form_Update";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WELRIVIK Controllers Update Tool";
            this.groupBox_Connection.ResumeLayout(false);
            this.groupBox_Connection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_NodeAddress)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.groupBox_program.ResumeLayout(false);
            this.groupBox_program.PerformLayout();
            this.groupBox_settings.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
