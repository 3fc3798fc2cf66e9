namespace NorviTo
{
    partial class DCAirSensorSettingsDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonDone;
        private System.Windows.Forms.Button buttonCorrectionFolder;
        private System.Windows.Forms.TextBox textBoxCorrectionFolder;
        private System.Windows.Forms.Label labelCorrectionFolder;
        private System.Windows.Forms.CheckBox checkBoxUseCustomImageFilter;
        private System.Windows.Forms.NumericUpDown numericUpDownEqDetail;
        private System.Windows.Forms.Label labelEqDetail;
        private System.Windows.Forms.NumericUpDown numericUpDownEqStrength;
        private System.Windows.Forms.Label labelEqStrength;
        private System.Windows.Forms.NumericUpDown numericUpDownSmoothening;
        private System.Windows.Forms.Label labelSmoothening;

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
            this.buttonCorrectionFolder = new System.Windows.Forms.Button();
            this.textBoxCorrectionFolder = new System.Windows.Forms.TextBox();
            this.labelCorrectionFolder = new System.Windows.Forms.Label();
            this.checkBoxUseCustomImageFilter = new System.Windows.Forms.CheckBox();
            this.numericUpDownEqDetail = new System.Windows.Forms.NumericUpDown();
            this.labelEqDetail = new System.Windows.Forms.Label();
            this.numericUpDownEqStrength = new System.Windows.Forms.NumericUpDown();
            this.labelEqStrength = new System.Windows.Forms.Label();
            this.numericUpDownSmoothening = new System.Windows.Forms.NumericUpDown();
            this.labelSmoothening = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEqDetail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEqStrength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSmoothening)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonDone
            // 
            this.buttonDone.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonDone.Location = new System.Drawing.Point(106, 170);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(75, 23);
            this.buttonDone.TabIndex = 10;
            this.buttonDone.Text = "Done";
            this.buttonDone.UseVisualStyleBackColor = true;
            // 
            // buttonCorrectionFolder
            // 
            this.buttonCorrectionFolder.Location = new System.Drawing.Point(192, 132);
            this.buttonCorrectionFolder.Name = "buttonCorrectionFolder";
            this.buttonCorrectionFolder.Size = new System.Drawing.Size(75, 23);
            this.buttonCorrectionFolder.TabIndex = 9;
            this.buttonCorrectionFolder.Text = "Browse";
            this.buttonCorrectionFolder.UseVisualStyleBackColor = true;
            this.buttonCorrectionFolder.Click += new System.EventHandler(this.buttonCorrectionFolder_Click);
            // 
            // textBoxCorrectionFolder
            // 
            this.textBoxCorrectionFolder.Location = new System.Drawing.Point(12, 135);
            this.textBoxCorrectionFolder.Name = "textBoxCorrectionFolder";
            this.textBoxCorrectionFolder.Size = new System.Drawing.Size(174, 20);
            this.textBoxCorrectionFolder.TabIndex = 8;
            // 
            // labelCorrectionFolder
            // 
            this.labelCorrectionFolder.AutoSize = true;
            this.labelCorrectionFolder.Location = new System.Drawing.Point(10, 119);
            this.labelCorrectionFolder.Name = "labelCorrectionFolder";
            this.labelCorrectionFolder.Size = new System.Drawing.Size(90, 13);
            this.labelCorrectionFolder.TabIndex = 7;
            this.labelCorrectionFolder.Text = "Correction Folder:";
            // 
            // checkBoxUseCustomImageFilter
            // 
            this.checkBoxUseCustomImageFilter.AutoSize = true;
            this.checkBoxUseCustomImageFilter.Location = new System.Drawing.Point(6, 12);
            this.checkBoxUseCustomImageFilter.Name = "checkBoxUseCustomImageFilter";
            this.checkBoxUseCustomImageFilter.Size = new System.Drawing.Size(140, 17);
            this.checkBoxUseCustomImageFilter.TabIndex = 0;
            this.checkBoxUseCustomImageFilter.Text = "Use Custom Image Filter";
            this.checkBoxUseCustomImageFilter.UseVisualStyleBackColor = true;
            this.checkBoxUseCustomImageFilter.CheckedChanged += new System.EventHandler(this.checkBoxUseCustomImageFilter_CheckedChanged);
            // 
            // numericUpDownEqDetail
            // 
            this.numericUpDownEqDetail.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownEqDetail.Location = new System.Drawing.Point(109, 35);
            this.numericUpDownEqDetail.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownEqDetail.Name = "numericUpDownEqDetail";
            this.numericUpDownEqDetail.Size = new System.Drawing.Size(50, 20);
            this.numericUpDownEqDetail.TabIndex = 2;
            this.numericUpDownEqDetail.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // labelEqDetail
            // 
            this.labelEqDetail.AutoSize = true;
            this.labelEqDetail.Location = new System.Drawing.Point(10, 37);
            this.labelEqDetail.Name = "labelEqDetail";
            this.labelEqDetail.Size = new System.Drawing.Size(80, 13);
            this.labelEqDetail.TabIndex = 1;
            this.labelEqDetail.Text = "HDR Eq Detail:";
            // 
            // numericUpDownEqStrength
            // 
            this.numericUpDownEqStrength.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownEqStrength.Location = new System.Drawing.Point(109, 61);
            this.numericUpDownEqStrength.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownEqStrength.Name = "numericUpDownEqStrength";
            this.numericUpDownEqStrength.Size = new System.Drawing.Size(50, 20);
            this.numericUpDownEqStrength.TabIndex = 4;
            this.numericUpDownEqStrength.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // labelEqStrength
            // 
            this.labelEqStrength.AutoSize = true;
            this.labelEqStrength.Location = new System.Drawing.Point(10, 63);
            this.labelEqStrength.Name = "labelEqStrength";
            this.labelEqStrength.Size = new System.Drawing.Size(93, 13);
            this.labelEqStrength.TabIndex = 3;
            this.labelEqStrength.Text = "HDR Eq Strength:";
            // 
            // numericUpDownSmoothening
            // 
            this.numericUpDownSmoothening.Increment = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.numericUpDownSmoothening.Location = new System.Drawing.Point(109, 87);
            this.numericUpDownSmoothening.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numericUpDownSmoothening.Name = "numericUpDownSmoothening";
            this.numericUpDownSmoothening.Size = new System.Drawing.Size(50, 20);
            this.numericUpDownSmoothening.TabIndex = 6;
            this.numericUpDownSmoothening.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // labelSmoothening
            // 
            this.labelSmoothening.AutoSize = true;
            this.labelSmoothening.Location = new System.Drawing.Point(12, 89);
            this.labelSmoothening.Name = "labelSmoothening";
            this.labelSmoothening.Size = new System.Drawing.Size(72, 13);
            this.labelSmoothening.TabIndex = 5;
            this.labelSmoothening.Text = "Smoothening:";
            // 
            // DCAirSensorSettingsDialog
            // 
            this.AcceptButton = this.buttonDone;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(286, 209);
            this.Controls.Add(this.numericUpDownSmoothening);
            this.Controls.Add(this.labelSmoothening);
            this.Controls.Add(this.numericUpDownEqStrength);
            this.Controls.Add(this.labelEqStrength);
            this.Controls.Add(this.numericUpDownEqDetail);
            this.Controls.Add(this.labelEqDetail);
            this.Controls.Add(this.checkBoxUseCustomImageFilter);
            this.Controls.Add(this.buttonCorrectionFolder);
            this.Controls.Add(this.textBoxCorrectionFolder);
            this.Controls.Add(this.labelCorrectionFolder);
            this.Controls.Add(this.buttonDone);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DCAirSensorSettingsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced Settings";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DCAirSensorSettingsDialog_FormClosed);
            this.Load += new System.EventHandler(this.DCAirSensorSettingsDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEqDetail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEqStrength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSmoothening)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
