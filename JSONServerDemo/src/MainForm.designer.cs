namespace JSONServerDemo
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.TextBox ipTextBox;

        private System.Windows.Forms.TextBox filenameTextBox;
        private System.Windows.Forms.Button openFileButton;
        private System.Windows.Forms.RichTextBox logTextBox;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.Button startScriptButton;
        private System.Windows.Forms.Button stopButton;
        private System.Windows.Forms.Button pauseButton;
        private System.Windows.Forms.CheckBox displayJSONCheckbox;
        private System.Windows.Forms.Label hostNameLabel;
        private System.Windows.Forms.Label scriptFileLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.ipTextBox = new System.Windows.Forms.TextBox();
            this.filenameTextBox = new System.Windows.Forms.TextBox();
            this.openFileButton = new System.Windows.Forms.Button();
            this.logTextBox = new System.Windows.Forms.RichTextBox();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.startScriptButton = new System.Windows.Forms.Button();
            this.stopButton = new System.Windows.Forms.Button();
            this.pauseButton = new System.Windows.Forms.Button();
            this.displayJSONCheckbox = new System.Windows.Forms.CheckBox();
            this.hostNameLabel = new System.Windows.Forms.Label();
            this.scriptFileLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(75, 9);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(258, 33);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "XML Script Demo";
            // 
            // ipTextBox
            // 
            this.ipTextBox.Location = new System.Drawing.Point(30, 83);
            this.ipTextBox.Name = "ipTextBox";
            this.ipTextBox.Size = new System.Drawing.Size(167, 20);
            this.ipTextBox.TabIndex = 1;
            this.ipTextBox.Text = "localhost";
            // 
            // filenameTextBox
            // 
            this.filenameTextBox.Location = new System.Drawing.Point(30, 128);
            this.filenameTextBox.Name = "filenameTextBox";
            this.filenameTextBox.ReadOnly = true;
            this.filenameTextBox.Size = new System.Drawing.Size(303, 20);
            this.filenameTextBox.TabIndex = 2;
            // 
            // openFileButton
            // 
            this.openFileButton.Location = new System.Drawing.Point(345, 128);
            this.openFileButton.Name = "openFileButton";
            this.openFileButton.Size = new System.Drawing.Size(26, 23);
            this.openFileButton.TabIndex = 3;
            this.openFileButton.Text = "...";
            this.openFileButton.UseVisualStyleBackColor = true;
            this.openFileButton.Click += new System.EventHandler(this.openFileButton_Click);
            // 
            // logTextBox
            // 
            this.logTextBox.Location = new System.Drawing.Point(32, 227);
            this.logTextBox.Name = "logTextBox";
            this.logTextBox.ReadOnly = true;
            this.logTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.logTextBox.Size = new System.Drawing.Size(339, 226);
            this.logTextBox.TabIndex = 4;
            this.logTextBox.Text = "";
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "Select a xml file";
            this.openFileDialog.Filter = "Xml files (*.xml)|*.xml";
            this.openFileDialog.Title = "Open xml file";
            // 
            // startScriptButton
            // 
            this.startScriptButton.Location = new System.Drawing.Point(32, 198);
            this.startScriptButton.Name = "startScriptButton";
            this.startScriptButton.Size = new System.Drawing.Size(75, 23);
            this.startScriptButton.TabIndex = 5;
            this.startScriptButton.Text = "Run";
            this.startScriptButton.UseVisualStyleBackColor = true;
            this.startScriptButton.Click += new System.EventHandler(this.startScriptButton_Click);
            // 
            // stopButton
            // 
            this.stopButton.Enabled = false;
            this.stopButton.Location = new System.Drawing.Point(296, 198);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(75, 23);
            this.stopButton.TabIndex = 6;
            this.stopButton.Text = "Stop";
            this.stopButton.UseVisualStyleBackColor = true;
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // pauseButton
            // 
            this.pauseButton.Enabled = false;
            this.pauseButton.Location = new System.Drawing.Point(165, 198);
            this.pauseButton.Name = "pauseButton";
            this.pauseButton.Size = new System.Drawing.Size(75, 23);
            this.pauseButton.TabIndex = 7;
            this.pauseButton.Text = "Pause";
            this.pauseButton.UseVisualStyleBackColor = true;
            this.pauseButton.Click += new System.EventHandler(this.pauseButton_Click);
            // 
            // displayJSONCheckbox
            // 
            this.displayJSONCheckbox.AutoSize = true;
            this.displayJSONCheckbox.Location = new System.Drawing.Point(32, 164);
            this.displayJSONCheckbox.Name = "displayJSONCheckbox";
            this.displayJSONCheckbox.Size = new System.Drawing.Size(91, 17);
            this.displayJSONCheckbox.TabIndex = 8;
            this.displayJSONCheckbox.Text = "Display JSON";
            this.displayJSONCheckbox.UseVisualStyleBackColor = true;
            // 
            // hostNameLabel
            // 
            this.hostNameLabel.AutoSize = true;
            this.hostNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.hostNameLabel.Location = new System.Drawing.Point(27, 67);
            this.hostNameLabel.Name = "hostNameLabel";
            this.hostNameLabel.Size = new System.Drawing.Size(69, 13);
            this.hostNameLabel.TabIndex = 9;
            this.hostNameLabel.Text = "Host Name";
            // 
            // scriptFileLabel
            // 
            this.scriptFileLabel.AutoSize = true;
            this.scriptFileLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scriptFileLabel.Location = new System.Drawing.Point(27, 112);
            this.scriptFileLabel.Name = "scriptFileLabel";
            this.scriptFileLabel.Size = new System.Drawing.Size(64, 13);
            this.scriptFileLabel.TabIndex = 10;
            this.scriptFileLabel.Text = "Script File";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(401, 465);
            this.Controls.Add(this.scriptFileLabel);
            this.Controls.Add(this.hostNameLabel);
            this.Controls.Add(this.displayJSONCheckbox);
            this.Controls.Add(this.pauseButton);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.startScriptButton);
            this.Controls.Add(this.logTextBox);
            this.Controls.Add(this.openFileButton);
            this.Controls.Add(this.filenameTextBox);
            this.Controls.Add(this.ipTextBox);
            this.Controls.Add(this.titleLabel);
            this.Name = "MainForm";
            this.Text = "XML Script Demo Example";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
