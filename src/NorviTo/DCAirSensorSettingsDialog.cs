/*
 * Edits the image-filter and correction-folder fields of the shared CaptureSettings in a modal
 * dialog. Load copies the stored values into the controls, the user edits them, and FormClosed
 * writes every control back. The filter check box gates the three numeric boxes, and Browse fills
 * the folder box from a folder picker.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace NorviTo
{
    public partial class DCAirSensorSettingsDialog : Form
    {
        public DCAirSensorSettingsDialog()
        {
            InitializeComponent();

        }

        private void DCAirSensorSettingsDialog_Load(object sender, EventArgs e)
        {
            textBoxCorrectionFolder.Text = CaptureSettings.CorrectionFilesFolder;
            // Setting Checked to true raises CheckedChanged, which enables the filter boxes.
            checkBoxUseCustomImageFilter.Checked = CaptureSettings.UseCustomImageFilter;
            // Each stored value must lie within its box's Minimum and Maximum (10 to 100 for both
            // Eq boxes, 50 to 100 for Smoothening), since NumericUpDown throws when Value is set
            // outside that range.
            numericUpDownEqDetail.Value = CaptureSettings.EqDetail;
            numericUpDownEqStrength.Value = CaptureSettings.EqStrength;
            numericUpDownSmoothening.Value = CaptureSettings.Smoothening;
        }

        /// <summary>
        /// Runs on every close, whether by Done or the close box, so edits are kept even without
        /// pressing Done.
        /// </summary>
        private void DCAirSensorSettingsDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            CaptureSettings.CorrectionFilesFolder = textBoxCorrectionFolder.Text;
            CaptureSettings.UseCustomImageFilter = checkBoxUseCustomImageFilter.Checked;
            CaptureSettings.EqDetail = (int)Math.Round(numericUpDownEqDetail.Value, MidpointRounding.AwayFromZero);
            CaptureSettings.EqStrength = (int)Math.Round(numericUpDownEqStrength.Value, MidpointRounding.AwayFromZero);
            CaptureSettings.Smoothening = (int)Math.Round(numericUpDownSmoothening.Value, MidpointRounding.AwayFromZero);
        }

        private void checkBoxUseCustomImageFilter_CheckedChanged(object sender, EventArgs e)
        {
            numericUpDownEqDetail.Enabled = checkBoxUseCustomImageFilter.Checked;
            numericUpDownEqStrength.Enabled = checkBoxUseCustomImageFilter.Checked;
            numericUpDownSmoothening.Enabled = checkBoxUseCustomImageFilter.Checked;
        }

        private void buttonCorrectionFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
            {
                // Only an existing folder seeds the picker, and the box changes only on OK, so
                // Cancel keeps whatever was typed.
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
    }
}
