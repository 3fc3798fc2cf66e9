/*
 * Exercises e2vWrapper with no message window: the wrapper is bound with a zero handle, and a
 * plain form serves only to run the capture until the image arrives. The constructor takes a
 * TestHome whose folder holds the correction files a test creates. The tests check the image size
 * for binned and full capture, the need for a correction file when correction files are enabled,
 * and the licence checks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BitFactory.Logging;
using NorviTo;
using NorviTo.Wrappers;
using Xunit;

namespace Tests
{
    [Collection("Capture")]
    public class E2vWrapperTests
    {
        private readonly string _folder;

        public E2vWrapperTests(TestHome home)
        {
            // Root for files created by these tests.
            _folder = home.Folder;
        }

        private static e2vWrapper Enumerated(out bool enumerated)
        {
            var wrapper = new e2vWrapper { Logger = new CompositeLogger() };
            var complete = false;
            // The flag is read right after EnumerateDevices returns, so it is true only if
            // EnumerationComplete is raised during that call.
            wrapper.EnumerationComplete += (s, e) => complete = true;
            wrapper.Initialize(IntPtr.Zero, 0);
            wrapper.EnumerateDevices();
            enumerated = complete;
            return wrapper;
        }

        /// <summary>
        /// Binned is half of full in each dimension: 1050×1580 full, 525×790 binned.
        /// </summary>
        [Theory]
        [InlineData(true, 525, 790)]
        [InlineData(false, 1050, 1580)]
        public void ArmingLeadsToAnImage_OfTheBinnedOrFullSize(bool binned, int width, int height)
        {
            CaptureSettings.BinnedCapture = binned;
            // Correction files are turned off so that arming needs no file, which the next test
            // shows it otherwise does.
            CaptureSettings.UseCorrectionFiles = false;
            AutoExposure.Logger = new CompositeLogger();
            var wrapper = Enumerated(out var enumerated);
            Bitmap image = null;
            bool ready = false, disarmed = false;
            wrapper.XrayReady += (s, e) => ready = true;
            wrapper.Disarmed += (s, e) => disarmed = true;

            // Unlike the Bae test, the form forwards no messages, and arming happens in Load.
            using (var host = new Form())
            {
                wrapper.ImageReady += (s, e) =>
                {
                    image = wrapper.TransferImage(e.DeviceId);
                    wrapper.DisarmDevices();
                    host.Close();
                };
                host.Load += (s, e) => wrapper.ArmDevices();
                Ui.Run(host);
            }
            wrapper.Free();

            // Enumeration, X-ray ready and disarm must all have been signalled.
            Assert.True(enumerated && ready && disarmed);
            Assert.NotNull(image);
            Assert.Equal(new Size(width, height), image.Size);
            Assert.True(ImageTests.Pixels(image).Cast<byte>().Distinct().Count() > 10);
        }

        [Fact]
        public void ArmingNeedsTheSensorsCorrectionFile_WhenCorrectionFilesAreUsed()
        {
            var wrapper = Enumerated(out _);
            // Enabled only after enumeration, with an empty folder, so the first ArmDevice throws
            // CorrectionFileException.
            CaptureSettings.UseCorrectionFiles = true;
            CaptureSettings.CorrectionFilesFolder = Path.Combine(_folder, "correction");
            Directory.CreateDirectory(CaptureSettings.CorrectionFilesFolder);
            try
            {
                Assert.Throws<CorrectionFileException>(() => wrapper.ArmDevice(0));

                // The file name is the serial read as uint, so leading zeros drop ("00123" gives
                // "123.raw"). Sixteen zero bytes are enough for arming to succeed.
                var serial = uint.Parse(wrapper.GetSerialNumber(0)).ToString();
                File.WriteAllBytes(Path.Combine(CaptureSettings.CorrectionFilesFolder, serial + ".raw"), new byte[16]);
                var ready = false;
                wrapper.XrayReady += (s, e) => ready = true;
                wrapper.ArmDevice(0);
                // XrayReady is raised before ArmDevice returns.
                Assert.True(ready);
            }
            finally
            {
                // Reset in finally because the setting is static and shared with the other tests.
                CaptureSettings.UseCorrectionFiles = false;
                wrapper.DisarmDevices();
                wrapper.Free();
            }
        }

        [Fact]
        public void TheStandInSensorIsNotLicensed_AndBytesThatAreNoLicenceDoNotLicenseIt()
        {
            var wrapper = Enumerated(out _);
            Assert.False(wrapper.VerifyLicense(0, "AUTOMATION"));
            // Neither a known nor an unknown feature name is licensed before a key is written.
            Assert.False(wrapper.VerifyLicense(0, "UNKNOWN"));

            // Writing the bytes 1 to 16 is accepted, but neither AUTOMATION nor TWAIN becomes
            // licensed.
            wrapper.WriteLicense(0, Enumerable.Range(1, 16).Select(b => (byte)b).ToArray());
            Assert.False(wrapper.VerifyLicense(0, "AUTOMATION"));
            Assert.False(wrapper.VerifyLicense(0, "TWAIN"));
            wrapper.Free();
        }
    }
}
