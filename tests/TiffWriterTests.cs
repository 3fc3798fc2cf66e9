/*
 * Writes a 220 by 12 gray bitmap seven times through TiffWriter.WriteTiff, changing the binning,
 * culture, teeth code and last argument between passes. Each file is read back with LibTiff to
 * check its size, its 8-bit samples, the private tags 1810 to 1815 and the drawn calibration line.
 * The loop at the end checks that a number in tag 1814 rises by one on each write and wraps from
 * 261 to 257.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using BitMiracle.LibTiff.Classic;
using DiamondIntegration;
using NorviTo;
using Xunit;

namespace Tests
{
    [Collection("Capture")]
    public class TiffWriterTests
    {
        private readonly string _folder;

        public TiffWriterTests(TestHome home)
        {
            _folder = home.Folder;
        }

        /// <summary>
        /// Private tags have no TiffTag name, so they are read by number, and their first value is
        /// returned as text.
        /// </summary>
        private static string Text(Tiff tiff, int tag) => tiff.GetField((TiffTag)tag)[0].ToString();

        [Fact]
        public void WriteTiff_WritesTheTagsAndTheCalibrationLine()
        {
            var date = new DateTime(2026, 3, 4, 5, 6, 7);
            var path = Path.Combine(_folder, "image.tif");
            // Holds the three-digit number that opens tag 1814 on each pass, so the checks after
            // the loop can verify the sequence.
            var starts = new int[7];
            var culture = Thread.CurrentThread.CurrentCulture;

            for (int i = 0; i < starts.Length; i++)
            {
                // Even passes are binned. Only pass 0 carries teeth 1846, and only passes 0 and 1
                // pass true as the last argument, which draws the line.
                CaptureSettings.BinnedCapture = i % 2 == 0;
                // The date keeps its slashes whatever the culture's date separator.
                Thread.CurrentThread.CurrentCulture = i == 1 ? new CultureInfo("de-DE") : culture;
                // Each pixel is 0x4000, which reads back from the 8-bit file as 0x40.
                using (var bitmap = ImageTests.Gray(220, 12, (x, y) => 0x4000))
                    TiffWriter.WriteTiff(bitmap, path, i == 0 ? 1846 : 0, date, i < 2);

                using (var tiff = Tiff.Open(path, "r"))
                {
                    Assert.Equal(220, tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
                    Assert.Equal(8, tiff.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt());
                    // Tag 1812 holds the month, day, year, hour and minute; the seconds are
                    // dropped.
                    Assert.Equal("03/04/2026 05:06", Text(tiff, 1812));
                    Assert.Equal("Dental Practice", Text(tiff, 1815));
                    var settings = Text(tiff, 1814);
                    starts[i] = int.Parse(settings.Substring(0, 3));
                    // For example, a start of 258 gives "258,328!1 0 0 255 255".
                    Assert.Equal(string.Format("{0},{1}!1 0 0 255 255", starts[i], starts[i] + 70), settings);

                    // Tag 1810 is present only when the teeth code is not 0.
                    var teeth = tiff.GetField((TiffTag)1810);
                    if (i == 0)
                        Assert.Equal(1846, teeth[1].ToIntArray()[0]);
                    else
                        Assert.Null(teeth);

                    // Only pass 0 (binned) and pass 1 (unbinned) draw the line, so 103 and 205 are
                    // the binned and unbinned line lengths; later passes only check plain gray.
                    var length = i == 0 ? 103 : 205;
                    var line = new byte[220];
                    for (int row = 0; row < 12; row++)
                    {
                        tiff.ReadScanline(line, row);
                        // On rows 5 to 7 columns 5 and 4 + length are 255 while columns 4 and 5 +
                        // length stay 0x40, so the line covers exactly length columns; for
                        // example, 103 columns run from 5 to 107.
                        var drawn = i < 2 && row >= 5 && row <= 7;
                        Assert.Equal(0x40, line[4]);
                        Assert.Equal(drawn ? 255 : 0x40, line[5]);
                        Assert.Equal(drawn ? 255 : 0x40, line[4 + length]);
                        Assert.Equal(0x40, line[5 + length]);
                    }
                }
            }

            // Seven writes over five values must wrap at least once, whatever the first start is.
            for (int i = 1; i < starts.Length; i++)
                Assert.Equal(starts[i - 1] == 261 ? 257 : starts[i - 1] + 1, starts[i]);
            Assert.All(starts, start => Assert.InRange(start, 257, 261));
        }
    }
}
