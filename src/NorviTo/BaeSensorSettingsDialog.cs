/*
 * Shows the current CaptureSettings values for dynamic line correction and integration time when
 * the form loads, and writes both back when it closes, whichever way it is closed, not only
 * through the Done button.
 */
using System;
using System.Windows.Forms;

namespace NorviTo
{
    public class BaeSensorSettingsDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button buttonDone;
        private CheckBox checkBoxDynamicLineCorrection;
        private NumericUpDown numericUpDownIntegrationTime;
        private Label labelIntegrationTime;

        public BaeSensorSettingsDialog()
        {
            InitializeComponent();
        }

        private void BaeSensorSettingsDialog_Load(object sender, EventArgs e)
        {
            checkBoxDynamicLineCorrection.Checked = CaptureSettings.DynamicLineCorrection;
            // Setting Value outside the 1 to 2500 range given in InitializeComponent throws, so
            // the stored integration time must already lie within it.
            numericUpDownIntegrationTime.Value = CaptureSettings.IntegrationTime;
        }

        private void BaeSensorSettingsDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            CaptureSettings.DynamicLineCorrection = checkBoxDynamicLineCorrection.Checked;
            // The decimal is rounded to a whole number away from zero before the uint cast, so
            // 650.5 becomes 651.
            CaptureSettings.IntegrationTime = (uint)Math.Round(numericUpDownIntegrationTime.Value, MidpointRounding.AwayFromZero);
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
            this.buttonDone = new Button();
            this.checkBoxDynamicLineCorrection = new CheckBox();
            this.numericUpDownIntegrationTime = new NumericUpDown();
            this.labelIntegrationTime = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIntegrationTime)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonDone
            // 
            this.buttonDone.DialogResult = DialogResult.OK;
            this.buttonDone.Location = new System.Drawing.Point(71, 84);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(75, 23);
            this.buttonDone.TabIndex = 3;
            this.buttonDone.Text = "Done";
            this.buttonDone.UseVisualStyleBackColor = true;
            // 
            // checkBoxDynamicLineCorrection
            // 
            this.checkBoxDynamicLineCorrection.AutoSize = true;
            this.checkBoxDynamicLineCorrection.Location = new System.Drawing.Point(12, 12);
            this.checkBoxDynamicLineCorrection.Name = "checkBoxDynamicLineCorrection";
            this.checkBoxDynamicLineCorrection.Size = new System.Drawing.Size(163, 17);
            this.checkBoxDynamicLineCorrection.TabIndex = 0;
            this.checkBoxDynamicLineCorrection.Text = "Use Dynamic Line Correction";
            this.checkBoxDynamicLineCorrection.UseVisualStyleBackColor = true;
            // 
            // numericUpDownIntegrationTime
            // 
            this.numericUpDownIntegrationTime.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownIntegrationTime.Location = new System.Drawing.Point(138, 41);
            this.numericUpDownIntegrationTime.Maximum = new decimal(new int[] { 2500, 0, 0, 0 });
            this.numericUpDownIntegrationTime.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownIntegrationTime.Name = "numericUpDownIntegrationTime";
            this.numericUpDownIntegrationTime.Size = new System.Drawing.Size(50, 20);
            this.numericUpDownIntegrationTime.TabIndex = 2;
            this.numericUpDownIntegrationTime.Value = new decimal(new int[] { 700, 0, 0, 0 });
            // 
            // labelIntegrationTime
            // 
            this.labelIntegrationTime.AutoSize = true;
            this.labelIntegrationTime.Location = new System.Drawing.Point(12, 43);
            this.labelIntegrationTime.Name = "labelIntegrationTime";
            this.labelIntegrationTime.Size = new System.Drawing.Size(120, 13);
            this.labelIntegrationTime.TabIndex = 1;
            this.labelIntegrationTime.Text = "Integration Time (msec):";
            // 
            // BaeSensorSettingsDialog
            // 
            this.AcceptButton = this.buttonDone;
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(216, 119);
            this.Controls.Add(this.numericUpDownIntegrationTime);
            this.Controls.Add(this.labelIntegrationTime);
            this.Controls.Add(this.buttonDone);
            this.Controls.Add(this.checkBoxDynamicLineCorrection);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaeSensorSettingsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Advanced Settings";
            this.FormClosed += new FormClosedEventHandler(this.BaeSensorSettingsDialog_FormClosed);
            this.Load += new EventHandler(this.BaeSensorSettingsDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIntegrationTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
