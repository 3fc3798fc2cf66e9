/*
 * Edits the sensor capture fields of the shared CaptureSettings in a modal dialog: integration
 * time, gain, triggering level, noise reduction and correction files. Load fills the controls from
 * the settings, and FormClosed writes them back on every close, whatever ended the dialog. Gain is
 * kept as a raw list index, while triggering level is kept in millivolts and passed through two
 * switch tables that turn it into a list index and back.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace NorviTo
{
    public partial class e2vProSensorSettingsDialog : Form
    {
        public e2vProSensorSettingsDialog()
        {
            InitializeComponent();

        }

        private void e2vProSensorSettingsDialog_Load(object sender, EventArgs e)
        {
            // IntegrationTime must lie in 1 to 2500 or setting Value throws; on close the decimal
            // is rounded and cast to uint, and the minimum of 1 keeps that cast non-negative.
            numericUpDownIntegrationTime.Value = CaptureSettings.IntegrationTime;
            // SensorGain is used directly as the index into the eight gain strings, so it must be
            // 0 to 7, or -1 for no selection, or SelectedIndex throws.
            comboBoxSensorGain.SelectedIndex = CaptureSettings.SensorGain;
            comboBoxTriggeringLevel.SelectedIndex = GetSelectedIndexFromTriggeringLevel(CaptureSettings.TriggeringLevel);
            textBoxCorrectionFolder.Text = CaptureSettings.CorrectionFilesFolder;
            checkBoxUseCorrectionFiles.Checked = CaptureSettings.UseCorrectionFiles;
            checkBoxApplyNoiseReduction.Checked = CaptureSettings.ApplyPreSmoothing;
        }

        private void e2vProSensorSettingsDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            CaptureSettings.IntegrationTime = (uint)Math.Round(numericUpDownIntegrationTime.Value, MidpointRounding.AwayFromZero);
            CaptureSettings.SensorGain = comboBoxSensorGain.SelectedIndex;
            CaptureSettings.TriggeringLevel = GetTriggeringLevelFromSelectedIndex(comboBoxTriggeringLevel.SelectedIndex);
            CaptureSettings.CorrectionFilesFolder = textBoxCorrectionFolder.Text;
            CaptureSettings.UseCorrectionFiles = checkBoxUseCorrectionFiles.Checked;
            CaptureSettings.ApplyPreSmoothing = checkBoxApplyNoiseReduction.Checked;
        }

        private void buttonCorrectionFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
            {
                if (Directory.Exists(textBoxCorrectionFolder.Text))
                {
                    // change current path for folder dialog
                    folderDialog.SelectedPath = textBoxCorrectionFolder.Text;
                }
                folderDialog.ShowNewFolderButton = false;
                if (folderDialog.ShowDialog(this) == DialogResult.OK)
                {
                    textBoxCorrectionFolder.Text = folderDialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Maps millivolts to the position of the matching string in the triggering combo box; any
        /// level not in the list, such as 30, falls to index 11, the 250 mV entry. Example: 400
        /// gives 13, which shows "400 mV".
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

                // default to 250 mV
                default:
                    return 11;
            }
        }

        /// <summary>
        /// Inverse of the table above: each index 0 to 15 returns the millivolts of that combo
        /// entry, so a listed level survives a load and close unchanged. Both tables and the
        /// combo's item order must change together. An unselected box (-1) saves 250.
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

                // default to 250 mV
                default:
                    return 250;
            }
        }
    }
}
