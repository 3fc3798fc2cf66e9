namespace NorviTo
{
    partial class e2vProSensorSettingsDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button buttonDone;
        private System.Windows.Forms.NumericUpDown numericUpDownIntegrationTime;
        private System.Windows.Forms.Label labelIntegrationTime;
        private System.Windows.Forms.ComboBox comboBoxSensorGain;
        private System.Windows.Forms.Label labelSensorGain;
        private System.Windows.Forms.ComboBox comboBoxTriggeringLevel;
        private System.Windows.Forms.Label labelTriggeringLevel;
        private System.Windows.Forms.Button buttonCorrectionFolder;
        private System.Windows.Forms.TextBox textBoxCorrectionFolder;
        private System.Windows.Forms.Label labelCorrectionFolder;
        private System.Windows.Forms.CheckBox checkBoxUseCorrectionFiles;
        private System.Windows.Forms.CheckBox checkBoxApplyNoiseReduction;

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
            this.buttonDone = new System.Windows.Forms.Button();
            this.numericUpDownIntegrationTime = new System.Windows.Forms.NumericUpDown();
            this.labelIntegrationTime = new System.Windows.Forms.Label();
            this.comboBoxSensorGain = new System.Windows.Forms.ComboBox();
            this.labelSensorGain = new System.Windows.Forms.Label();
            this.comboBoxTriggeringLevel = new System.Windows.Forms.ComboBox();
            this.labelTriggeringLevel = new System.Windows.Forms.Label();
            this.buttonCorrectionFolder = new System.Windows.Forms.Button();
            this.textBoxCorrectionFolder = new System.Windows.Forms.TextBox();
            this.labelCorrectionFolder = new System.Windows.Forms.Label();
            this.checkBoxUseCorrectionFiles = new System.Windows.Forms.CheckBox();
            this.checkBoxApplyNoiseReduction = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIntegrationTime)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonDone
            // 
            this.buttonDone.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonDone.Location = new System.Drawing.Point(103, 183);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(75, 23);
            this.buttonDone.TabIndex = 11;
            this.buttonDone.Text = "Done";
            this.buttonDone.UseVisualStyleBackColor = true;
            // 
            // numericUpDownIntegrationTime
            // 
            this.numericUpDownIntegrationTime.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownIntegrationTime.Location = new System.Drawing.Point(136, 39);
            this.numericUpDownIntegrationTime.Maximum = new decimal(new int[] {
            2500,
            0,
            0,
            0});
            this.numericUpDownIntegrationTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownIntegrationTime.Name = "numericUpDownIntegrationTime";
            this.numericUpDownIntegrationTime.Size = new System.Drawing.Size(50, 22);
            this.numericUpDownIntegrationTime.TabIndex = 3;
            this.numericUpDownIntegrationTime.Value = new decimal(new int[] {
            700,
            0,
            0,
            0});
            // 
            // labelIntegrationTime
            // 
            this.labelIntegrationTime.AutoSize = true;
            this.labelIntegrationTime.Location = new System.Drawing.Point(10, 41);
            this.labelIntegrationTime.Name = "labelIntegrationTime";
            this.labelIntegrationTime.Size = new System.Drawing.Size(150, 16);
            this.labelIntegrationTime.TabIndex = 2;
            this.labelIntegrationTime.Text = "Integration Time (msec):";
            // 
            // comboBoxSensorGain
            // 
            this.comboBoxSensorGain.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSensorGain.FormattingEnabled = true;
            this.comboBoxSensorGain.Items.AddRange(new object[] {
            "1.0",
            "1.14",
            "1.32",
            "1.59",
            "2.0",
            "2.67",
            "4.0",
            "8.0"});
            this.comboBoxSensorGain.Location = new System.Drawing.Point(97, 12);
            this.comboBoxSensorGain.Name = "comboBoxSensorGain";
            this.comboBoxSensorGain.Size = new System.Drawing.Size(89, 24);
            this.comboBoxSensorGain.TabIndex = 1;
            // 
            // labelSensorGain
            // 
            this.labelSensorGain.AutoSize = true;
            this.labelSensorGain.Location = new System.Drawing.Point(23, 15);
            this.labelSensorGain.Name = "labelSensorGain";
            this.labelSensorGain.Size = new System.Drawing.Size(84, 16);
            this.labelSensorGain.TabIndex = 0;
            this.labelSensorGain.Text = "Sensor Gain:";
            // 
            // comboBoxTriggeringLevel
            // 
            this.comboBoxTriggeringLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTriggeringLevel.FormattingEnabled = true;
            this.comboBoxTriggeringLevel.Items.AddRange(new object[] {
            "0 mV",
            "20 mV",
            "40 mV",
            "60 mV",
            "80 mV",
            "100 mV",
            "120 mV",
            "140 mV",
            "160 mV",
            "180 mV",
            "200 mV",
            "250 mV",
            "300 mV",
            "400 mV",
            "550 mV",
            "800 mV"});
            this.comboBoxTriggeringLevel.Location = new System.Drawing.Point(115, 65);
            this.comboBoxTriggeringLevel.Name = "comboBoxTriggeringLevel";
            this.comboBoxTriggeringLevel.Size = new System.Drawing.Size(71, 24);
            this.comboBoxTriggeringLevel.TabIndex = 5;
            // 
            // labelTriggeringLevel
            // 
            this.labelTriggeringLevel.AutoSize = true;
            this.labelTriggeringLevel.Location = new System.Drawing.Point(23, 68);
            this.labelTriggeringLevel.Name = "labelTriggeringLevel";
            this.labelTriggeringLevel.Size = new System.Drawing.Size(108, 16);
            this.labelTriggeringLevel.TabIndex = 4;
            this.labelTriggeringLevel.Text = "Triggering Level:";
            // 
            // buttonCorrectionFolder
            // 
            this.buttonCorrectionFolder.Location = new System.Drawing.Point(191, 154);
            this.buttonCorrectionFolder.Name = "buttonCorrectionFolder";
            this.buttonCorrectionFolder.Size = new System.Drawing.Size(75, 23);
            this.buttonCorrectionFolder.TabIndex = 10;
            this.buttonCorrectionFolder.Text = "Browse";
            this.buttonCorrectionFolder.UseVisualStyleBackColor = true;
            this.buttonCorrectionFolder.Click += new System.EventHandler(this.buttonCorrectionFolder_Click);
            // 
            // textBoxCorrectionFolder
            // 
            this.textBoxCorrectionFolder.Location = new System.Drawing.Point(11, 157);
            this.textBoxCorrectionFolder.Name = "textBoxCorrectionFolder";
            this.textBoxCorrectionFolder.Size = new System.Drawing.Size(174, 22);
            this.textBoxCorrectionFolder.TabIndex = 9;
            // 
            // labelCorrectionFolder
            // 
            this.labelCorrectionFolder.AutoSize = true;
            this.labelCorrectionFolder.Location = new System.Drawing.Point(9, 141);
            this.labelCorrectionFolder.Name = "labelCorrectionFolder";
            this.labelCorrectionFolder.Size = new System.Drawing.Size(113, 16);
            this.labelCorrectionFolder.TabIndex = 8;
            this.labelCorrectionFolder.Text = "Correction Folder:";
            // 
            // checkBoxUseCorrectionFiles
            // 
            this.checkBoxUseCorrectionFiles.AutoSize = true;
            this.checkBoxUseCorrectionFiles.Location = new System.Drawing.Point(12, 121);
            this.checkBoxUseCorrectionFiles.Name = "checkBoxUseCorrectionFiles";
            this.checkBoxUseCorrectionFiles.Size = new System.Drawing.Size(147, 20);
            this.checkBoxUseCorrectionFiles.TabIndex = 7;
            this.checkBoxUseCorrectionFiles.Text = "Use Correction Files";
            this.checkBoxUseCorrectionFiles.UseVisualStyleBackColor = true;
            // 
            // checkBoxApplyNoiseReduction
            // 
            this.checkBoxApplyNoiseReduction.AutoSize = true;
            this.checkBoxApplyNoiseReduction.Location = new System.Drawing.Point(13, 95);
            this.checkBoxApplyNoiseReduction.Name = "checkBoxApplyNoiseReduction";
            this.checkBoxApplyNoiseReduction.Size = new System.Drawing.Size(164, 20);
            this.checkBoxApplyNoiseReduction.TabIndex = 6;
            this.checkBoxApplyNoiseReduction.Text = "Apply Noise Reduction";
            this.checkBoxApplyNoiseReduction.UseVisualStyleBackColor = true;
            // 
            // e2vProSensorSettingsDialog
            // 
            this.AcceptButton = this.buttonDone;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(283, 222);
            this.Controls.Add(this.checkBoxApplyNoiseReduction);
            this.Controls.Add(this.checkBoxUseCorrectionFiles);
            this.Controls.Add(this.buttonCorrectionFolder);
            this.Controls.Add(this.textBoxCorrectionFolder);
            this.Controls.Add(this.labelCorrectionFolder);
            this.Controls.Add(this.comboBoxTriggeringLevel);
            this.Controls.Add(this.labelTriggeringLevel);
            this.Controls.Add(this.comboBoxSensorGain);
            this.Controls.Add(this.labelSensorGain);
            this.Controls.Add(this.buttonDone);
            this.Controls.Add(this.numericUpDownIntegrationTime);
            this.Controls.Add(this.labelIntegrationTime);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "e2vProSensorSettingsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced Settings";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.e2vProSensorSettingsDialog_FormClosed);
            this.Load += new System.EventHandler(this.e2vProSensorSettingsDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIntegrationTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
