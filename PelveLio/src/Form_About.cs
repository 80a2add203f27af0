using System;
using System.Windows.Forms;

namespace PelveLio
{
    /// <summary>
    /// Help > About: the tool's name and version, closed by OK.
    /// </summary>
    public class Form_About : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label_ProductName;
        private System.Windows.Forms.Label label_Version;
        private System.Windows.Forms.Button button_OK;

        public Form_About()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates label_Version; the text tracks the
            // executing assembly's version.
            label_Version.Text = string.Format("Version {0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so only base disposal runs here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label_ProductName = new System.Windows.Forms.Label();
            this.label_Version = new System.Windows.Forms.Label();
            this.button_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_ProductName
            // 
            this.label_ProductName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_ProductName.Location = new System.Drawing.Point(12, 15);
            this.label_ProductName.Name = "label_ProductName";
            this.label_ProductName.Size = new System.Drawing.Size(296, 20);
            this.label_ProductName.TabIndex = 0;
            this.label_ProductName.Text = "WELRIVIK Controllers Update Tool";
            this.label_ProductName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label_Version
            // 
            this.label_Version.Location = new System.Drawing.Point(12, 40);
            this.label_Version.Name = "label_Version";
            this.label_Version.Size = new System.Drawing.Size(296, 20);
            this.label_Version.TabIndex = 1;
            this.label_Version.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(122, 72);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 25);
            this.button_OK.TabIndex = 2;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // Form_About
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(320, 110);
            this.Controls.Add(this.label_ProductName);
            this.Controls.Add(this.label_Version);
            this.Controls.Add(this.button_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_About";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
        }
    }
}
