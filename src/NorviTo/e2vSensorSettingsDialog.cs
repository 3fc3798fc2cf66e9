/*
 * Copies the shared CaptureSettings values into the controls when the dialog loads and writes them
 * back when it closes. The triggering level is held in millivolts but shown as a list position, so
 * two switch methods convert between the two. Both switches fall back to the 250 mV entry (index
 * 11), so an unknown level round-trips to 250.
 */
using System;
using System.Windows.Forms;

namespace NorviTo
{
    public partial class e2vSensorSettingsDialog : Form
    {
        public e2vSensorSettingsDialog()
        {
            InitializeComponent();
        }

        private void e2vSensorSettingsDialog_Load(object sender, EventArgs e)
        {
            // CaptureSettings.IntegrationTime must lie in the control's 1 to 2500 range set in the
            // designer, or assigning Value throws.
            numericUpDownIntegrationTime.Value = CaptureSettings.IntegrationTime;
            // SensorGain is used directly as a position in the six-item gain list, so it must be 0
            // to 5 (or -1 for no selection).
            comboBoxSensorGain.SelectedIndex = CaptureSettings.SensorGain;
            comboBoxTriggeringLevel.SelectedIndex = GetSelectedIndexFromTriggeringLevel(CaptureSettings.TriggeringLevel);
            textBoxCorrectionFolder.Text = CaptureSettings.CorrectionFilesFolder;
            checkBoxUseCorrectionFiles.Checked = CaptureSettings.UseCorrectionFiles;
        }

        /// <summary>
        /// FormClosed fires however the dialog is closed, so edits are saved both through Done and
        /// through the window's close box.
        /// </summary>
        private void e2vSensorSettingsDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The control's decimal is rounded away from zero before the cast, so 700.5 becomes
            // 701.
            CaptureSettings.IntegrationTime = (uint)Math.Round(numericUpDownIntegrationTime.Value, MidpointRounding.AwayFromZero);
            CaptureSettings.SensorGain = comboBoxSensorGain.SelectedIndex;
            // With no selection the index is -1, which reaches the default case and stores 250.
            CaptureSettings.TriggeringLevel = GetTriggeringLevelFromSelectedIndex(comboBoxTriggeringLevel.SelectedIndex);
            CaptureSettings.CorrectionFilesFolder = textBoxCorrectionFolder.Text;
            CaptureSettings.UseCorrectionFiles = checkBoxUseCorrectionFiles.Checked;
        }

        private void buttonCorrectionFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // Set initial directory, if one exists.
                if (System.IO.Directory.Exists(this.textBoxCorrectionFolder.Text))
                {
                    dialog.SelectedPath = this.textBoxCorrectionFolder.Text;
                }
                dialog.ShowNewFolderButton = false;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.textBoxCorrectionFolder.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Case order must match the order of the triggering-level combo items. For example, 550
        /// gives 14, while an unlisted value such as 90 gives 11.
        /// </summary>
        private static int GetSelectedIndexFromTriggeringLevel(int triggeringLevel)
        {
            switch (triggeringLevel)
            {
                case 0:
                    return 0;
                case 20:
                    return 1;
                case 40:
                    return 2;
                case 60:
                    return 3;
                case 80:
                    return 4;
                case 100:
                    return 5;
                case 120:
                    return 6;
                case 140:
                    return 7;
                case 160:
                    return 8;
                case 180:
                    return 9;
                case 200:
                    return 10;
                case 250:
                    return 11;
                case 300:
                    return 12;
                case 400:
                    return 13;
                case 550:
                    return 14;
                case 800:
                    return 15;
                default:
                    return 11;
            }
        }

        /// <summary>
        /// Inverse of GetSelectedIndexFromTriggeringLevel, so changes to one must be made to both.
        /// For example, index 12 gives 300.
        /// </summary>
        private static int GetTriggeringLevelFromSelectedIndex(int selectedIndex)
        {
            switch (selectedIndex)
            {
                case 0:
                    return 0;
                case 1:
                    return 20;
                case 2:
                    return 40;
                case 3:
                    return 60;
                case 4:
                    return 80;
                case 5:
                    return 100;
                case 6:
                    return 120;
                case 7:
                    return 140;
                case 8:
                    return 160;
                case 9:
                    return 180;
                case 10:
                    return 200;
                case 11:
                    return 250;
                case 12:
                    return 300;
                case 13:
                    return 400;
                case 14:
                    return 550;
                case 15:
                    return 800;
                default:
                    return 250;
            }
        }
    }
}
