/*
 * Fills a list with one line per sensor in XrayWrapper.DeviceIds, formatted "serial: licensed" or
 * "serial: not licensed" according to the AUTOMATION licence check. The list is filled when the
 * form loads, and Done closes it with OK.
 */
using System;
using System.Windows.Forms;

using NorviTo.Wrappers;

namespace DiamondIntegration
{
    /// <summary>
    /// Shows the licence status of every enumerated sensor of XrayWrapper.
    /// </summary>
    public class LicensingDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button buttonDone;
        private ListBox listBoxSensors;

        public LicensingDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be set before the dialog is shown, because Load reads it. The tests enumerate
        /// devices first so that DeviceIds is filled.
        /// </summary>
        public IXrayWrapper XrayWrapper { get; set; }

        private void LicensingDialog_Load(object sender, EventArgs e)
        {
            foreach (byte deviceId in XrayWrapper.DeviceIds)
            {
                string status = XrayWrapper.VerifyLicense(deviceId, "AUTOMATION") ? "licensed" : "not licensed";
                listBoxSensors.Items.Add(string.Format("{0}: {1}", XrayWrapper.GetSerialNumber(deviceId), status));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned here, so this branch does nothing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonDone = new Button();
            this.listBoxSensors = new ListBox();
            this.SuspendLayout();
            // 
            // buttonDone
            // 
            this.buttonDone.DialogResult = DialogResult.OK;
            this.buttonDone.Location = new System.Drawing.Point(92, 118);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(75, 23);
            this.buttonDone.TabIndex = 1;
            this.buttonDone.Text = "Done";
            this.buttonDone.UseVisualStyleBackColor = true;
            // 
            // listBoxSensors
            // 
            this.listBoxSensors.Location = new System.Drawing.Point(12, 12);
            this.listBoxSensors.Name = "listBoxSensors";
            this.listBoxSensors.Size = new System.Drawing.Size(235, 95);
            this.listBoxSensors.TabIndex = 0;
            // 
            // LicensingDialog
            // 
            this.AcceptButton = this.buttonDone;
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(259, 153);
            this.Controls.Add(this.listBoxSensors);
            this.Controls.Add(this.buttonDone);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicensingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Sensor Licensing";
            this.Load += new EventHandler(this.LicensingDialog_Load);
            this.ResumeLayout(false);
        }
    }
}
