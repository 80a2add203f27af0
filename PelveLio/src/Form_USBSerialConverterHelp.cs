using System;
using System.Windows.Forms;

namespace PelveLio
{
    /// <summary>
    /// Opened by the link "How to decrease programming time with USB to Serial converter": how to lower the
    /// converter's latency timer, which every Modbus reply waits for. Closed by OK.
    /// </summary>
    public class Form_USBSerialConverterHelp : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label_Help;
        /// <summary>
        /// With DialogResult OK on this button and the form's AcceptButton pointing to it, both a
        /// click and Enter close the dialog that ShowDialog opened.
        /// </summary>
        private System.Windows.Forms.Button button_OK;

        public Form_USBSerialConverterHelp()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label_Help = new System.Windows.Forms.Label();
            this.button_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_Help
            // 
            this.label_Help.Location = new System.Drawing.Point(12, 12);
            this.label_Help.Name = "label_Help";
            this.label_Help.Size = new System.Drawing.Size(456, 110);
            this.label_Help.TabIndex = 0;
            this.label_Help.Text = "Programming sends many short Modbus frames, and a USB to Serial converter holds each reply " +
                "until its latency timer runs out (16 ms by default). Lowering that timer shortens the update:\r\n\r\n" +
                " 1. Open the Device Manager and expand \"Ports (COM && LPT)\".\r\n" +
                " 2. Open the properties of the converter's serial port, tab \"Port Settings\", button \"Advanced...\".\r\n" +
                " 3. Set \"Latency Timer (msec)\" to 1 and confirm with OK.\r\n" +
                " 4. Disconnect and connect again in this tool.";
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(202, 130);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 25);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // Form_USBSerialConverterHelp
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 167);
            this.Controls.Add(this.label_Help);
            this.Controls.Add(this.button_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_USBSerialConverterHelp";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "How to decrease programming time with USB to Serial converter";
            this.ResumeLayout(false);
        }
    }
}
