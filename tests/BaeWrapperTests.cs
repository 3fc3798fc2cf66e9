/*
 * Exercises BaeWrapper against the sensor its driver enumerates. The Capture collection keeps
 * these tests from running in parallel with the other classes that change the static
 * CaptureSettings. One test runs a real form so that the driver's window messages reach the
 * wrapper. The others bind with no window and call the wrapper directly. Each test frees its
 * wrapper.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BitFactory.Logging;
using DiamondIntegration;
using NorviTo;
using NorviTo.Wrappers;
using Xunit;

namespace Tests
{
    [Collection("Capture")]
    public class BaeWrapperTests
    {
        private const int WM_USER = 0x400;

        /// <summary>
        /// Joins the wrapper as a host does: it hands its handle to Initialize and the driver's
        /// messages to the wrapper's WndProc.
        /// </summary>
        private class HostForm : Form
        {
            /// <summary>
            /// The logger makes wrapper errors go to standard error as "[LEVEL] message", which the
            /// driver-error test captures.
            /// </summary>
            public readonly BaeWrapper Wrapper = new BaeWrapper { Logger = new CompositeLogger() };

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_USER)
                    Wrapper.WndProc((uint)m.WParam.ToInt64(), (uint)m.LParam.ToInt64());
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Binned capture gives half the full size in each dimension: 1500×1000 full, 750×500
        /// binned.
        /// </summary>
        [Theory]
        [InlineData(true, 750, 500)]
        [InlineData(false, 1500, 1000)]
        public void ArmingLeadsToAnImage_OfTheBinnedOrFullSize(bool binned, int width, int height)
        {
            CaptureSettings.BinnedCapture = binned;
            // 700 is the value the driver-error test restores after it forces a failure.
            CaptureSettings.IntegrationTime = 700;
            AutoExposure.Logger = new CompositeLogger();
            Bitmap image = null;
            var detected = false;

            using (var host = new HostForm())
            {
                var wrapper = host.Wrapper;
                wrapper.XrayDetected += (s, e) => detected = true;
                // Takes the first image, disarms and closes the host so that Ui.Run can return.
                wrapper.ImageReady += (s, e) =>
                {
                    image = wrapper.TransferImage(e.DeviceId);
                    wrapper.DisarmDevices();
                    host.Close();
                };
                // Initialize needs the window handle, so binding, enumerating and arming all
                // happen in Load, with no button click.
                host.Load += (s, e) =>
                {
                    wrapper.Initialize(host.Handle, WM_USER);
                    wrapper.EnumerateDevices();
                    wrapper.ArmDevices();
                };
                Ui.Run(host);
                wrapper.Free();
            }

            Assert.True(detected);
            Assert.NotNull(image);
            Assert.Equal(new Size(width, height), image.Size);
            // More than ten distinct grey levels shows that the transferred image is not a flat
            // fill.
            Assert.True(ImageTests.Pixels(image).Cast<byte>().Distinct().Count() > 10);
        }

        private static BaeWrapper Enumerated()
        {
            var wrapper = new BaeWrapper { Logger = new CompositeLogger() };
            // A zero handle and message number bind no window, so only synchronous calls are
            // tested with this wrapper.
            wrapper.Initialize(IntPtr.Zero, 0);
            wrapper.EnumerateDevices();
            return wrapper;
        }

        [Fact]
        public void ADriverErrorIsLoggedAndThrown()
        {
            // This integration time is expected to make the driver's set call fail during arming.
            CaptureSettings.IntegrationTime = 3000;
            var wrapper = Enumerated();
            var log = new StringWriter();
            var error = Console.Error;
            // CompositeLogger writes to standard error, so redirecting it captures the log lines.
            Console.SetError(log);
            try
            {
                Assert.ThrowsAny<Exception>(() => wrapper.ArmDevice(wrapper.DeviceIds[0]));
            }
            finally
            {
                // Restoring in finally keeps a failed assertion from leaving the other tests with
                // the wrong stream or integration time.
                Console.SetError(error);
                CaptureSettings.IntegrationTime = 700;
                wrapper.Free();
            }

            Assert.Contains("[ERROR] X-ray fiAPI_SetIntegrationTime returned: 24", log.ToString());
            // Trigger mode is never attempted, so arming stops at the first failed driver call.
            Assert.DoesNotContain("fiAPI_SetTriggerMode", log.ToString());
        }

        [Fact]
        public void TheStandInSensorIsNotLicensed_AndBytesThatAreNoLicenceDoNotLicenseIt()
        {
            var wrapper = Enumerated();
            var id = wrapper.DeviceIds.Single();
            Assert.False(wrapper.VerifyLicense(id, "AUTOMATION"));

            wrapper.WriteLicense(id, System.Text.Encoding.UTF8.GetBytes("NotALicenceKey!!"));
            Assert.False(wrapper.VerifyLicense(id, "AUTOMATION"));
            // Sixteen bytes are accepted without licensing the sensor, while a 65-byte key is
            // rejected.
            Assert.ThrowsAny<Exception>(() => wrapper.WriteLicense(id, new byte[65]));

            using (var dlg = new LicensingDialog { XrayWrapper = wrapper })
            {
                // Show, not ShowDialog, so Load fills the list while the test keeps running.
                dlg.Show();
                var list = Ui.Find<ListBox>(dlg, "listBoxSensors");
                Assert.Equal(new[] { wrapper.GetSerialNumber(id) + ": not licensed" }, list.Items.Cast<string>());
                dlg.Close();
            }
            wrapper.Free();
        }
    }
}
