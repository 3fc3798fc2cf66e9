/*
 * Shows the capture and image-enhancement settings held in NorviTo.CaptureSettings and writes them
 * back when the form closes. Load copies each stored flag into a checkbox and each stored amount
 * into its up-down. The checkbox handlers enable or disable the matching up-downs. FormClosed
 * rounds each up-down back to an int and stores it. The Advanced and Licensing buttons open nested
 * modal dialogs, and XrayWrapper is passed to the licensing one.
 */
using System;
using System.Windows.Forms;

using NorviTo.Wrappers;

namespace DiamondIntegration
{
    public partial class SettingsDialog : Form
    {
        public SettingsDialog()
        {
            InitializeComponent();
            // The Licensing button is hidden right after the layout is built.
            buttonLicensing.Visible = false;
        }

        private void SettingsDialog_Load(object sender, EventArgs e)
        {
            // Checkboxes start unchecked, so setting Checked to true raises CheckedChanged and
            // enables the matching up-downs; a false setting leaves them disabled.
            checkBoxBinned.Checked = NorviTo.CaptureSettings.BinnedCapture;
            checkBoxInternational.Checked = NorviTo.CaptureSettings.UseInternationalTeeth;

            checkBoxGamma.Checked = NorviTo.CaptureSettings.AutomationApplyGamma;
            // Each stored value must lie within the up-down's Minimum to Maximum range (gamma 20
            // to 500, smoothing 3 to 9, effect 3 to 30, strength 5 to 40), or the assignment
            // throws ArgumentOutOfRangeException.
            numericUpDownGammaAmount.Value = NorviTo.CaptureSettings.AutomationGammaAmount;

            checkBoxPreSmoothing.Checked = NorviTo.CaptureSettings.AutomationApplyPreSmoothing;
            numericUpDownPreSmoothing.Value = NorviTo.CaptureSettings.AutomationPreSmoothingStrength;

            checkBoxSharpening.Checked = NorviTo.CaptureSettings.AutomationApplySharpening;
            numericUpDownSharpeningEffect.Value = NorviTo.CaptureSettings.AutomationSharpeningEffect;
            numericUpDownSharpeningStrength.Value = NorviTo.CaptureSettings.AutomationSharpeningStrength;

            checkBoxPostSmoothing.Checked = NorviTo.CaptureSettings.AutomationApplyPostSmoothing;
            numericUpDownPostSmoothing.Value = NorviTo.CaptureSettings.AutomationPostSmoothingStrength;
        }

        /// <summary>
        /// FormClosed fires however the form is closed, by Done or by the title bar's close box, so
        /// edits are saved either way; amounts in disabled up-downs are written back too.
        /// </summary>
        private void SettingsDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            NorviTo.CaptureSettings.BinnedCapture = checkBoxBinned.Checked;
            NorviTo.CaptureSettings.UseInternationalTeeth = checkBoxInternational.Checked;

            NorviTo.CaptureSettings.AutomationApplyGamma = checkBoxGamma.Checked;
            // The up-downs show no decimal places, so a typed fraction is rounded as it is shown;
            // 80.7 is shown and kept as 81.
            NorviTo.CaptureSettings.AutomationGammaAmount = (int)Math.Round(numericUpDownGammaAmount.Value, MidpointRounding.AwayFromZero);

            NorviTo.CaptureSettings.AutomationApplyPreSmoothing = checkBoxPreSmoothing.Checked;
            NorviTo.CaptureSettings.AutomationPreSmoothingStrength = (int)Math.Round(numericUpDownPreSmoothing.Value, MidpointRounding.AwayFromZero);

            NorviTo.CaptureSettings.AutomationApplySharpening = checkBoxSharpening.Checked;
            NorviTo.CaptureSettings.AutomationSharpeningEffect = (int)Math.Round(numericUpDownSharpeningEffect.Value, MidpointRounding.AwayFromZero);
            NorviTo.CaptureSettings.AutomationSharpeningStrength = (int)Math.Round(numericUpDownSharpeningStrength.Value, MidpointRounding.AwayFromZero);

            NorviTo.CaptureSettings.AutomationApplyPostSmoothing = checkBoxPostSmoothing.Checked;
            NorviTo.CaptureSettings.AutomationPostSmoothingStrength = (int)Math.Round(numericUpDownPostSmoothing.Value, MidpointRounding.AwayFromZero);
        }

        private void buttonAdvanced_Click(object sender, EventArgs e)
        {
            // The nested dialog is modal to this form and is disposed once it closes.
            using (NorviTo.BaeSensorSettingsDialog dlg = new NorviTo.BaeSensorSettingsDialog())
            {
                dlg.ShowDialog(this);
            }
        }

        private void buttonLicensing_Click(object sender, EventArgs e)
        {
            LicensingDialog dlg = new LicensingDialog();
            // The wrapper is passed on before the dialog is shown; whoever creates this form is
            // expected to set it first.
            dlg.XrayWrapper = XrayWrapper;
            using (dlg)
            {
                dlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// Each amount can be edited only while its option is checked.
        /// </summary>
        private void checkBoxGamma_CheckedChanged(object sender, EventArgs e)
        {
            numericUpDownGammaAmount.Enabled = checkBoxGamma.Checked;
        }

        private void checkBoxPreSmoothing_CheckedChanged(object sender, EventArgs e)
        {
            numericUpDownPreSmoothing.Enabled = checkBoxPreSmoothing.Checked;
        }

        private void checkBoxSharpening_CheckedChanged(object sender, EventArgs e)
        {
            // One checkbox governs both sharpening up-downs.
            numericUpDownSharpeningEffect.Enabled = checkBoxSharpening.Checked;
            numericUpDownSharpeningStrength.Enabled = checkBoxSharpening.Checked;
        }

        private void checkBoxPostSmoothing_CheckedChanged(object sender, EventArgs e)
        {
            numericUpDownPostSmoothing.Enabled = checkBoxPostSmoothing.Checked;
        }

        // IXRay wrapper
        public IXrayWrapper XrayWrapper { get; set; }
    }
}
