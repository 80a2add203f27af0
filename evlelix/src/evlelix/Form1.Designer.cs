namespace evlelix
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.button_motorhome = new System.Windows.Forms.Button();
            this.listBox_output = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.trackBar_led1_pwm = new System.Windows.Forms.TrackBar();
            this.textBox_led1_pwm = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBox_led1_enable = new System.Windows.Forms.CheckBox();
            this.button_getstatus = new System.Windows.Forms.Button();
            this.button_motormoveup = new System.Windows.Forms.Button();
            this.numericUpDown_move_um = new System.Windows.Forms.NumericUpDown();
            this.button_led1_setpwm = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.button_systemstatus = new System.Windows.Forms.Button();
            this.textBox_motor_current_pos = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.button_motormovedown = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.textBox_serverVersion = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_led1_pwm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_move_um)).BeginInit();
            this.SuspendLayout();
            // 
            // button_motorhome
            // 
            this.button_motorhome.Location = new System.Drawing.Point(12, 40);
            this.button_motorhome.Name = "button_motorhome";
            this.button_motorhome.Size = new System.Drawing.Size(107, 43);
            this.button_motorhome.TabIndex = 0;
            this.button_motorhome.Text = "Home Motor1";
            this.button_motorhome.UseVisualStyleBackColor = true;
            this.button_motorhome.Click += new System.EventHandler(this.button_motorhome_Click);
            // 
            // listBox_output
            // 
            this.listBox_output.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listBox_output.FormattingEnabled = true;
            this.listBox_output.Location = new System.Drawing.Point(12, 237);
            this.listBox_output.Name = "listBox_output";
            this.listBox_output.Size = new System.Drawing.Size(502, 121);
            this.listBox_output.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 221);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Output";
            // 
            // trackBar_led1_pwm
            // 
            this.trackBar_led1_pwm.Location = new System.Drawing.Point(173, 55);
            this.trackBar_led1_pwm.Maximum = 100;
            this.trackBar_led1_pwm.Name = "trackBar_led1_pwm";
            this.trackBar_led1_pwm.Size = new System.Drawing.Size(235, 45);
            this.trackBar_led1_pwm.TabIndex = 3;
            this.trackBar_led1_pwm.TickFrequency = 10;
            this.trackBar_led1_pwm.Scroll += new System.EventHandler(this.trackBar_led1_pwm_Scroll);
            // 
            // textBox_led1_pwm
            // 
            this.textBox_led1_pwm.BackColor = System.Drawing.SystemColors.Control;
            this.textBox_led1_pwm.Location = new System.Drawing.Point(414, 57);
            this.textBox_led1_pwm.Name = "textBox_led1_pwm";
            this.textBox_led1_pwm.ReadOnly = true;
            this.textBox_led1_pwm.Size = new System.Drawing.Size(100, 20);
            this.textBox_led1_pwm.TabIndex = 5;
            this.textBox_led1_pwm.TabStop = false;
            this.textBox_led1_pwm.Text = "%";
            this.textBox_led1_pwm.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(170, 34);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "LED1";
            // 
            // checkBox_led1_enable
            // 
            this.checkBox_led1_enable.AutoSize = true;
            this.checkBox_led1_enable.Location = new System.Drawing.Point(210, 33);
            this.checkBox_led1_enable.Name = "checkBox_led1_enable";
            this.checkBox_led1_enable.Size = new System.Drawing.Size(59, 17);
            this.checkBox_led1_enable.TabIndex = 7;
            this.checkBox_led1_enable.Text = "Enable";
            this.checkBox_led1_enable.UseVisualStyleBackColor = true;
            this.checkBox_led1_enable.CheckedChanged += new System.EventHandler(this.checkBox_led1_enable_CheckedChanged);
            // 
            // button_getstatus
            // 
            this.button_getstatus.Location = new System.Drawing.Point(12, 103);
            this.button_getstatus.Name = "button_getstatus";
            this.button_getstatus.Size = new System.Drawing.Size(107, 43);
            this.button_getstatus.TabIndex = 8;
            this.button_getstatus.Text = "Get Motion Status";
            this.button_getstatus.UseVisualStyleBackColor = true;
            this.button_getstatus.Click += new System.EventHandler(this.button_getmotionstatus_Click);
            // 
            // button_motormoveup
            // 
            this.button_motormoveup.Location = new System.Drawing.Point(427, 174);
            this.button_motormoveup.Name = "button_motormoveup";
            this.button_motormoveup.Size = new System.Drawing.Size(87, 22);
            this.button_motormoveup.TabIndex = 16;
            this.button_motormoveup.Text = "Motor Up";
            this.button_motormoveup.UseVisualStyleBackColor = true;
            this.button_motormoveup.Click += new System.EventHandler(this.button_motormoveup_Click);
            // 
            // numericUpDown_move_um
            // 
            this.numericUpDown_move_um.DecimalPlaces = 3;
            this.numericUpDown_move_um.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numericUpDown_move_um.Location = new System.Drawing.Point(331, 176);
            this.numericUpDown_move_um.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.numericUpDown_move_um.Name = "numericUpDown_move_um";
            this.numericUpDown_move_um.Size = new System.Drawing.Size(90, 20);
            this.numericUpDown_move_um.TabIndex = 17;
            this.numericUpDown_move_um.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDown_move_um.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.numeric_updown_KeyPress);
            // 
            // button_led1_setpwm
            // 
            this.button_led1_setpwm.Location = new System.Drawing.Point(414, 83);
            this.button_led1_setpwm.Name = "button_led1_setpwm";
            this.button_led1_setpwm.Size = new System.Drawing.Size(100, 50);
            this.button_led1_setpwm.TabIndex = 18;
            this.button_led1_setpwm.Text = "Set Current Dimming Percent";
            this.button_led1_setpwm.UseVisualStyleBackColor = true;
            this.button_led1_setpwm.Click += new System.EventHandler(this.button_led1_setpwm_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(309, 178);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(21, 13);
            this.label6.TabIndex = 19;
            this.label6.Text = "µm";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button_systemstatus
            // 
            this.button_systemstatus.Location = new System.Drawing.Point(12, 166);
            this.button_systemstatus.Name = "button_systemstatus";
            this.button_systemstatus.Size = new System.Drawing.Size(107, 43);
            this.button_systemstatus.TabIndex = 20;
            this.button_systemstatus.Text = "System Status";
            this.button_systemstatus.UseVisualStyleBackColor = true;
            this.button_systemstatus.Click += new System.EventHandler(this.button_systemstatus_Click);
            // 
            // textBox_motor_current_pos
            // 
            this.textBox_motor_current_pos.Location = new System.Drawing.Point(223, 175);
            this.textBox_motor_current_pos.Name = "textBox_motor_current_pos";
            this.textBox_motor_current_pos.ReadOnly = true;
            this.textBox_motor_current_pos.Size = new System.Drawing.Size(80, 20);
            this.textBox_motor_current_pos.TabIndex = 21;
            this.textBox_motor_current_pos.TabStop = false;
            this.textBox_motor_current_pos.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBox_motor_current_pos.WordWrap = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(138, 179);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(85, 13);
            this.label7.TabIndex = 22;
            this.label7.Text = "Current Pos (µm)";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // button_motormovedown
            // 
            this.button_motormovedown.Location = new System.Drawing.Point(427, 202);
            this.button_motormovedown.Name = "button_motormovedown";
            this.button_motormovedown.Size = new System.Drawing.Size(87, 22);
            this.button_motormovedown.TabIndex = 23;
            this.button_motormovedown.Text = "Motor Down";
            this.button_motormovedown.UseVisualStyleBackColor = true;
            this.button_motormovedown.Click += new System.EventHandler(this.button_motormovedown_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(311, 15);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(97, 13);
            this.label8.TabIndex = 24;
            this.label8.Text = "Connection Status:";
            // 
            // textBox_serverVersion
            // 
            this.textBox_serverVersion.Location = new System.Drawing.Point(414, 12);
            this.textBox_serverVersion.Name = "textBox_serverVersion";
            this.textBox_serverVersion.ReadOnly = true;
            this.textBox_serverVersion.Size = new System.Drawing.Size(100, 20);
            this.textBox_serverVersion.TabIndex = 25;
            this.textBox_serverVersion.TabStop = false;
            this.textBox_serverVersion.Text = "-";
            this.textBox_serverVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(526, 375);
            this.Controls.Add(this.textBox_serverVersion);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.button_motormovedown);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.textBox_motor_current_pos);
            this.Controls.Add(this.button_systemstatus);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.button_led1_setpwm);
            this.Controls.Add(this.numericUpDown_move_um);
            this.Controls.Add(this.button_motormoveup);
            this.Controls.Add(this.button_getstatus);
            this.Controls.Add(this.checkBox_led1_enable);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_led1_pwm);
            this.Controls.Add(this.trackBar_led1_pwm);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listBox_output);
            this.Controls.Add(this.button_motorhome);
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(542, 414);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mivanex Fusion Application Test";
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_led1_pwm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_move_um)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button_motorhome;
        private System.Windows.Forms.ListBox listBox_output;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TrackBar trackBar_led1_pwm;
        private System.Windows.Forms.TextBox textBox_led1_pwm;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBox_led1_enable;
        private System.Windows.Forms.Button button_getstatus;
        private System.Windows.Forms.Button button_motormoveup;
        private System.Windows.Forms.NumericUpDown numericUpDown_move_um;
        private System.Windows.Forms.Button button_led1_setpwm;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button button_systemstatus;
        private System.Windows.Forms.TextBox textBox_motor_current_pos;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button button_motormovedown;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBox_serverVersion;
    }
}
