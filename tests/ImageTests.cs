/*
 * Gray builds 8-bit indexed grey bitmaps from 16-bit samples through BitmapUtility, and Pixels
 * reads any such bitmap back into a [row, column] byte array. The wrapper tests use both helpers
 * too. The tests pin down the high-byte conversion, the gamma, invert, median and unsharp filters,
 * the watermark, auto exposure keeping full white, the order of XrayImage's enhancement chain, and
 * PaintUtility's fitting and centring.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using BitFactory.Logging;
using DiamondIntegration;
using NorviTo;
using Xunit;

namespace Tests
{
    [Collection("Capture")]
    public class ImageTests
    {
        /// <summary>
        /// An 8-bit gray bitmap made as the wrappers make theirs, from 16-bit samples.
        /// </summary>
        public static Bitmap Gray(int width, int height, Func<int, int, int> sample)
        {
            // Samples are row-major, at index y × width + x.
            var samples = new ushort[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    samples[y * width + x] = (ushort)sample(x, y);

            // Pinning stops the collector from moving the array while its address is passed to
            // native code. The handle is freed in finally even if creation throws.
            var handle = GCHandle.Alloc(samples, GCHandleType.Pinned);
            try
            {
                return BitmapUtility.Create8BppIndexedGrayBitmap(width, height, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }

        public static byte[,] Pixels(Bitmap bitmap)
        {
            var data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            var row = new byte[bitmap.Width];
            var pixels = new byte[bitmap.Height, bitmap.Width];
            for (int y = 0; y < bitmap.Height; y++)
            {
                // Each row starts at Stride bytes times y, because GDI+ pads rows to four bytes.
                // For example, width 3 has stride 4, so only the first Width bytes of each row are
                // copied.
                Marshal.Copy(data.Scan0 + data.Stride * y, row, 0, bitmap.Width);
                for (int x = 0; x < bitmap.Width; x++)
                    pixels[y, x] = row[x];
            }
            // The bits must be unlocked before the bitmap can be locked again or drawn.
            bitmap.UnlockBits(data);
            return pixels;
        }

        /// <summary>
        /// High bytes run from 20 to 219 ((x·37 + y·11) mod 200, plus 20), shifted left by 8 into
        /// the high byte of a 40×30 image.
        /// </summary>
        private static Bitmap Pattern() => Gray(40, 30, (x, y) => ((x * 37 + y * 11) % 200 + 20) << 8);

        [Fact]
        public void Create8BppIndexedGrayBitmap_KeepsEachSamplesHighByte()
        {
            // For x=1, y=1 the sample is 0x1000 + 0x40FF + 0xFF = 0x51FE, which becomes 0x51. For
            // x=0, y=0, 0xFF becomes 0, so the low byte is dropped rather than rounded.
            using (var bitmap = Gray(3, 2, (x, y) => x * 0x1000 + y * 0x40FF + 0xFF))
            {
                Assert.Equal(PixelFormat.Format8bppIndexed, bitmap.PixelFormat);
                // Palette entry i is the grey with all three channels equal to i.
                Assert.Equal(Color.FromArgb(200, 200, 200).ToArgb(), bitmap.Palette.Entries[200].ToArgb());
                Assert.Equal(new byte[,] { { 0x00, 0x10, 0x20 }, { 0x41, 0x51, 0x61 } }, Pixels(bitmap));
            }
        }

        [Fact]
        public void Filters_FollowTheirRules()
        {
            using (var bitmap = Gray(2, 1, (x, y) => x == 0 ? 64 << 8 : 255 << 8))
            {
                BitmapUtility.Gamma(bitmap, 2.0);
                // Gamma 2.0 lifts 64 to 128 and leaves 255 at 255, while 0.1 is rejected.
                Assert.Equal(new byte[,] { { 128, 255 } }, Pixels(bitmap));
                Assert.Throws<ArgumentException>(() => BitmapUtility.Gamma(bitmap, 0.1));
                BitmapUtility.Invert(bitmap);
                // Invert gives 255 − v: 128 becomes 127 and 255 becomes 0.
                Assert.Equal(new byte[,] { { 127, 0 } }, Pixels(bitmap));
            }

            // A lone bright pixel is removed; the frame the window does not fit keeps its value.
            using (var bitmap = Gray(5, 5, (x, y) => (x == 2 && y == 2 ? 255 : x == 0 && y == 0 ? 200 : 10) << 8))
            {
                BitmapUtility.Median(bitmap, 3);
                var pixels = Pixels(bitmap);
                Assert.Equal(10, pixels[2, 2]);
                Assert.Equal(200, pixels[0, 0]);
            }

            // Centre 120 among neighbours whose window mean is 100, amount 10: 140.
            using (var bitmap = Gray(3, 3, (x, y) => (x == 1 && y == 1 ? 120 : (x + y) % 2 == 0 ? 97 : 98) << 8))
            {
                BitmapUtility.UnsharpMask(bitmap, 3, 10);
                Assert.Equal(140, Pixels(bitmap)[1, 1]);
                // The corner lies outside the fitted 3×3 window and keeps 97.
                Assert.Equal(97, Pixels(bitmap)[0, 0]);
            }
        }

        [Fact]
        public void WatermarkBitmap_WritesTheTextIntoTheMiddle()
        {
            using (var bitmap = Gray(300, 80, (x, y) => 0))
            {
                BitmapUtility.WatermarkBitmap(bitmap);
                var pixels = Pixels(bitmap);
                var marked = pixels.Cast<byte>().Count(p => p > 128);
                // At least 300 pixels become brighter than 128, but at most half of them, and the
                // corner stays black.
                Assert.InRange(marked, 300, 300 * 80 / 2);
                Assert.Equal(0, pixels[0, 0]);
            }
        }

        [Fact]
        public void AutoExposure_KeepsFullWhiteWhite_WhenTheBrightestPixelsReachTheCutoff()
        {
            AutoExposure.Logger = new CompositeLogger();
            // A 2×2 image with an all-zero mask, whose brightest sample is already full white.
            var image = new ushort[] { 1000, 20000, 40000, 65535 };
            var mask = new byte[image.Length];
            var imageHandle = GCHandle.Alloc(image, GCHandleType.Pinned);
            var maskHandle = GCHandle.Alloc(mask, GCHandleType.Pinned);
            AutoExposure.Apply(imageHandle.AddrOfPinnedObject(), maskHandle.AddrOfPinnedObject(), 2, 2);
            imageHandle.Free();
            maskHandle.Free();
            Assert.Equal(65535, image[3]);
        }

        [Fact]
        public void FinishedImage_AppliesTheAutomationEnhancementsInOrder_OrReturnsTheOriginal()
        {
            CaptureSettings.AutomationApplyGamma = true;
            // The amount 150 corresponds to a gamma of 1.5 in the expected chain below.
            CaptureSettings.AutomationGammaAmount = 150;
            CaptureSettings.AutomationApplyPreSmoothing = true;
            CaptureSettings.AutomationPreSmoothingStrength = 3;
            CaptureSettings.AutomationApplySharpening = true;
            CaptureSettings.AutomationSharpeningEffect = 3;
            CaptureSettings.AutomationSharpeningStrength = 10;
            CaptureSettings.AutomationApplyPostSmoothing = true;
            CaptureSettings.AutomationPostSmoothingStrength = 5;

            // The expected result applies the same steps by hand, in this order: gamma,
            // pre-smoothing median 3, unsharp 3/10, post-smoothing median 5. Reordering the steps
            // in XrayImage breaks the equality.
            var expected = Pattern();
            BitmapUtility.Gamma(expected, 1.5);
            BitmapUtility.Median(expected, 3);
            BitmapUtility.UnsharpMask(expected, 3, 10);
            BitmapUtility.Median(expected, 5);
            var sharpened = BitmapUtility.CopyBitmap(expected);
            // SharpenedImage is a further unsharp pass of 15/20 over a copy of the finished image.
            // These values are not read from the settings above.
            BitmapUtility.UnsharpMask(sharpened, 15, 20);

            using (var image = new XrayImage { OriginalImage = Pattern(), ApplyEnhancement = true })
            {
                Assert.Equal(Pixels(expected), Pixels(image.FinishedImage));
                Assert.NotEqual(Pixels(image.OriginalImage), Pixels(image.FinishedImage));
                Assert.Equal(Pixels(sharpened), Pixels(image.SharpenedImage));
            }

            using (var image = new XrayImage { OriginalImage = Pattern(), ApplyEnhancement = false })
            {
                // With enhancement off, the same object is returned, not a copy.
                Assert.Same(image.OriginalImage, image.FinishedImage);
            }
        }

        [Fact]
        public void DrawBitmapInsideRectangle_FitsAndCentresTheImage()
        {
            // The smaller of 200/400 and 200/100 is used, giving 0.5.
            Assert.Equal(0.5f, PaintUtility.CalculateZoomToFitRatio(new Size(400, 100), new SizeF(200, 200)));

            using (var canvas = new Bitmap(200, 200, PixelFormat.Format24bppRgb))
            using (var wide = new Bitmap(400, 100, PixelFormat.Format24bppRgb))
            using (var small = new Bitmap(20, 20, PixelFormat.Format24bppRgb))
            using (var g = Graphics.FromImage(canvas))
            {
                using (var w = Graphics.FromImage(wide))
                    w.Clear(Color.White);
                using (var s = Graphics.FromImage(small))
                    s.Clear(Color.Red);
                g.Clear(Color.Black);

                // The 400×100 image is scaled to 200×50 and centred at rows 75 to 124, so row 80
                // is white and row 70 stays black.
                PaintUtility.DrawBitmapInsideRectangle(g, wide, new RectangleF(0, 0, 200, 200), true);
                Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(100, 80).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), canvas.GetPixel(100, 70).ToArgb());

                // With false, the 20×20 image keeps its size, centred at rows 90 to 109. Row 89
                // keeps the white from the previous draw.
                PaintUtility.DrawBitmapInsideRectangle(g, small, new RectangleF(0, 0, 200, 200), false);
                Assert.Equal(Color.Red.ToArgb(), canvas.GetPixel(100, 100).ToArgb());
                Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(100, 89).ToArgb());
            }
        }
    }
}
