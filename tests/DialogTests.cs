/*
 * Each test seeds the static CaptureSettings, opens a settings dialog modelessly so that it loads,
 * and checks that the controls show the seeded values. It then edits some controls, closes the
 * dialog and checks that the values were written back on close. Controls are found by their
 * designer names through Ui.Find, so renaming a control breaks these tests. The Capture collection
 * keeps other classes that use these statics from running at the same time.
 */
using System.Windows.Forms;
using DiamondIntegration;
using NorviTo;
using Xunit;

namespace Tests
{
    [Collection("Capture")]
    public class DialogTests
    {
        [Fact]
        public void SettingsDialog_ShowsTheStoredSettings_SavesOnClose_AndAdvancedOpensTheBaeDialog()
        {
            CaptureSettings.AutomationApplyGamma = false;
            CaptureSettings.AutomationApplySharpening = true;
            CaptureSettings.AutomationSharpeningEffect = 20;
            CaptureSettings.BinnedCapture = false;
            CaptureSettings.DynamicLineCorrection = true;
            CaptureSettings.IntegrationTime = 900;

            using (var dlg = new SettingsDialog())
            {
                dlg.Show();
                var gamma = Ui.Find<CheckBox>(dlg, "checkBoxGamma");
                var effect = Ui.Find<NumericUpDown>(dlg, "numericUpDownSharpeningEffect");
                // Gamma off disables its amount box, and sharpening on enables the effect box, so
                // each box follows its checkbox.
                Assert.False(gamma.Checked);
                Assert.False(Ui.Find<NumericUpDown>(dlg, "numericUpDownGammaAmount").Enabled);
                Assert.True(effect.Enabled);
                Assert.Equal(20, effect.Value);
                Assert.False(Ui.Find<CheckBox>(dlg, "checkBoxBinned").Checked);

                bool? shownLineCorrection = null;
                decimal shownTime = 0;
                // The handler is registered before the click, because the Bae dialog has to be
                // read, edited and closed inside the callback. The asserts after PerformClick show
                // the callback had run by then.
                Ui.WhenOpen<BaeSensorSettingsDialog>(bae =>
                {
                    shownLineCorrection = Ui.Find<CheckBox>(bae, "checkBoxDynamicLineCorrection").Checked;
                    shownTime = Ui.Find<NumericUpDown>(bae, "numericUpDownIntegrationTime").Value;
                    // These edits are made in the advanced dialog only, and the final asserts show
                    // they reach CaptureSettings.
                    Ui.Find<CheckBox>(bae, "checkBoxDynamicLineCorrection").Checked = false;
                    Ui.Find<NumericUpDown>(bae, "numericUpDownIntegrationTime").Value = 1200;
                    bae.Close();
                });
                Ui.Find<Button>(dlg, "buttonAdvanced").PerformClick();
                Assert.True(shownLineCorrection);
                Assert.Equal(900, shownTime);

                // These edits to the main dialog are made after the advanced dialog has closed,
                // and they are saved when this dialog closes.
                gamma.Checked = true;
                effect.Value = 25;
                dlg.Close();
            }

            Assert.False(CaptureSettings.DynamicLineCorrection);
            // The u suffix matches IntegrationTime's unsigned type.
            Assert.Equal(1200u, CaptureSettings.IntegrationTime);
            Assert.True(CaptureSettings.AutomationApplyGamma);
            Assert.Equal(25, CaptureSettings.AutomationSharpeningEffect);
            // BinnedCapture was never edited and stays as seeded.
            Assert.False(CaptureSettings.BinnedCapture);
        }

        [Fact]
        public void E2vDialog_ShowsAndStoresItsSettings_AnUnlistedTriggeringLevelBecomes250()
        {
            CaptureSettings.IntegrationTime = 800;
            CaptureSettings.SensorGain = 3;
            // 90 is not among the listed levels, so the combo shows "250 mV" and closing stores
            // 250 without an edit.
            CaptureSettings.TriggeringLevel = 90;
            CaptureSettings.CorrectionFilesFolder = "/data/e2v";
            CaptureSettings.UseCorrectionFiles = true;

            using (var dlg = new e2vSensorSettingsDialog())
            {
                dlg.Show();
                Assert.Equal(800, Ui.Find<NumericUpDown>(dlg, "numericUpDownIntegrationTime").Value);
                // The stored gain is used directly as the combo index.
                Assert.Equal(3, Ui.Find<ComboBox>(dlg, "comboBoxSensorGain").SelectedIndex);
                Assert.Equal("250 mV", Ui.Find<ComboBox>(dlg, "comboBoxTriggeringLevel").Text);
                Assert.Equal("/data/e2v", Ui.Find<TextBox>(dlg, "textBoxCorrectionFolder").Text);
                Assert.True(Ui.Find<CheckBox>(dlg, "checkBoxUseCorrectionFiles").Checked);

                // Gain is changed by index. The integration time is left alone, and the last
                // assert shows it is kept.
                Ui.Find<ComboBox>(dlg, "comboBoxSensorGain").SelectedIndex = 5;
                Ui.Find<CheckBox>(dlg, "checkBoxUseCorrectionFiles").Checked = false;
                dlg.Close();
            }

            Assert.Equal(5, CaptureSettings.SensorGain);
            Assert.Equal(250, CaptureSettings.TriggeringLevel);
            Assert.False(CaptureSettings.UseCorrectionFiles);
            Assert.Equal(800u, CaptureSettings.IntegrationTime);
        }

        [Fact]
        public void E2vProDialog_ShowsAndStoresItsSettings_WithNoiseReductionAsPreSmoothing()
        {
            CaptureSettings.SensorGain = 7;
            // For the pro dialog, stored gain 7 is shown as "8.0" and saved back as 7 when left
            // untouched.
            CaptureSettings.TriggeringLevel = 550;
            CaptureSettings.ApplyPreSmoothing = true;

            using (var dlg = new e2vProSensorSettingsDialog())
            {
                dlg.Show();
                Assert.Equal("8.0", Ui.Find<ComboBox>(dlg, "comboBoxSensorGain").Text);
                Assert.Equal("550 mV", Ui.Find<ComboBox>(dlg, "comboBoxTriggeringLevel").Text);
                Assert.True(Ui.Find<CheckBox>(dlg, "checkBoxApplyNoiseReduction").Checked);

                // Index 1 of the pro triggering list is stored as 20.
                Ui.Find<ComboBox>(dlg, "comboBoxTriggeringLevel").SelectedIndex = 1;
                // The noise-reduction box reads and writes ApplyPreSmoothing.
                Ui.Find<CheckBox>(dlg, "checkBoxApplyNoiseReduction").Checked = false;
                // The folder typed into the text box is saved on close.
                Ui.Find<TextBox>(dlg, "textBoxCorrectionFolder").Text = "/data/pro";
                dlg.Close();
            }

            Assert.Equal(20, CaptureSettings.TriggeringLevel);
            Assert.False(CaptureSettings.ApplyPreSmoothing);
            Assert.Equal("/data/pro", CaptureSettings.CorrectionFilesFolder);
            Assert.Equal(7, CaptureSettings.SensorGain);
        }

        [Fact]
        public void DCAirDialog_ShowsAndStoresItsSettings()
        {
            CaptureSettings.CorrectionFilesFolder = "/data/dcair";
            CaptureSettings.UseCustomImageFilter = true;
            // EqStrength is not seeded, so the 50 set below is the only source of its final value.
            CaptureSettings.EqDetail = 80;
            CaptureSettings.Smoothening = 60;

            using (var dlg = new DCAirSensorSettingsDialog())
            {
                dlg.Show();
                Assert.Equal("/data/dcair", Ui.Find<TextBox>(dlg, "textBoxCorrectionFolder").Text);
                Assert.True(Ui.Find<CheckBox>(dlg, "checkBoxUseCustomImageFilter").Checked);
                Assert.Equal(80, Ui.Find<NumericUpDown>(dlg, "numericUpDownEqDetail").Value);
                Assert.Equal(60, Ui.Find<NumericUpDown>(dlg, "numericUpDownSmoothening").Value);

                Ui.Find<CheckBox>(dlg, "checkBoxUseCustomImageFilter").Checked = false;
                // Only strength and the filter box change, and EqDetail keeps its seeded 80.
                Ui.Find<NumericUpDown>(dlg, "numericUpDownEqStrength").Value = 50;
                dlg.Close();
            }

            Assert.False(CaptureSettings.UseCustomImageFilter);
            Assert.Equal(50, CaptureSettings.EqStrength);
            Assert.Equal(80, CaptureSettings.EqDetail);
        }
    }
}
