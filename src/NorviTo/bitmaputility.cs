/*
 * Edits System.Drawing bitmaps in place and converts 16-bit sample buffers into 8-bit gray
 * bitmaps. The routines that work on pixels directly lock the bitmap bits, walk each row by Stride
 * (its padded length), and unlock before returning. Median and UnsharpMask share one path:
 * CopyFromBitmap packs the bitmap into a width*height byte array with one byte per pixel, the
 * filter runs on that array, GetPictureFrame carries the border pixels it cannot filter, and
 * CopyToBitmap writes the result back. CopyMaskToPtr and the public Create8BppIndexedGrayBitmap
 * convert between bitmaps and the packed buffers that AutoExposure.Apply reads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace NorviTo
{
    // This manipulates bitmaps in a similar way to image editors like GIMP
    static public class BitmapUtility
    {
        /// <summary>
        /// CalculateGammaLookupTable accepts gamma amounts only in this range and throws
        /// ArgumentException for any value outside it.
        /// </summary>
        const double MinGamma = 0.2;
        const double MaxGamma = 5.0;
        /// <summary>
        /// Only neighbours strictly between these two values count toward the unsharp-mask mean, so
        /// near-black and bright pixels do not shift it.
        /// </summary>
        const int UnsharpBlackThreshold = 8;
        const int UnsharpWhiteThreshold = 200;

        /// <summary>
        /// Copies size bytes from src to dst. CopyBitmap calls it once per row.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        unsafe private static extern void MoveMemory(void* dst, void* src, int size);

        /// <summary>
        /// The width*height bytes come from AllocHGlobal, so the caller owns the returned pointer
        /// and must release it with Marshal.FreeHGlobal. The source is read as 3 bytes per pixel,
        /// and the result is packed with no row padding, which matches the indexing of the mask in
        /// AutoExposure.Apply.
        /// </summary>
        unsafe static public IntPtr CopyMaskToPtr(Bitmap src)
        {
            var dest = Marshal.AllocHGlobal(src.Width * src.Height);
            
            BitmapData srcData = src.LockBits(
                new Rectangle(Point.Empty, src.Size),
                ImageLockMode.ReadWrite,
                src.PixelFormat);

            var srcPtr = (byte*)srcData.Scan0;
            var destPtr = (byte*)dest;

            for (int row = 0; row < srcData.Height; ++row)
            {
                for (int col = 0; col < srcData.Width; ++col)
                {
                    // col*3 takes the first byte of each 3-byte pixel, so column 10 reads byte 30
                    // of the row.
                    destPtr[col] = srcPtr[col * 3];
                }

                // The source advances by its padded Stride while the destination advances by
                // Width, which keeps the output rows packed.
                srcPtr += srcData.Stride;
                destPtr += src.Width;
            }

            src.UnlockBits(srcData);

            return dest;
        }

        /// <summary>
        /// The palette is copied only when the source has palette entries, as indexed formats do.
        /// The raw rows are then copied byte for byte.
        /// </summary>
        unsafe static public Bitmap CopyBitmap(Bitmap src)
        {
            Bitmap bitmap = new Bitmap(src.Width, src.Height, src.PixelFormat);
            if (src.Palette.Entries.Length != 0)
                bitmap.Palette = src.Palette;

            BitmapData srcData = src.LockBits(
                new Rectangle(Point.Empty, src.Size),
                ImageLockMode.ReadWrite,
                src.PixelFormat);

            BitmapData dstData = bitmap.LockBits(
                new Rectangle(Point.Empty, bitmap.Size),
                ImageLockMode.ReadWrite,
                bitmap.PixelFormat);

            byte* srcPtr = (byte*)srcData.Scan0;
            byte* destPtr = (byte*)dstData.Scan0;

            for (int row = 0; row < srcData.Height; ++row)
            {
                // A full dstData.Stride is copied per row, padding included. Both bitmaps share
                // the same width and pixel format, so their strides are equal.
                MoveMemory(destPtr, srcPtr, dstData.Stride);
                srcPtr += srcData.Stride;
                destPtr += dstData.Stride;
            }

            src.UnlockBits(srcData);
            bitmap.UnlockBits(dstData);

            return bitmap;
        }
  
        /// <summary>
        /// The table maps v to 255-v, so 0 becomes 255 and 200 becomes 55. It is applied to every
        /// byte up to Stride in each row, which means each channel byte of a multi-byte pixel is
        /// inverted separately.
        /// </summary>
        unsafe static public void Invert(Bitmap bitmap)
        {
            byte[] lookupTable = new byte[256];
            for (int index = 0; index < 256; ++index)
                lookupTable[index] = (byte)(255 - index);

            BitmapData data = bitmap.LockBits(
                new Rectangle(Point.Empty, bitmap.Size),
                ImageLockMode.ReadWrite,
                bitmap.PixelFormat);

            byte* dataPtr = (byte*)data.Scan0;

            for (int row = 0; row < data.Height; ++row)
            {
                for (int col = 0; col < data.Stride; ++col)
                    dataPtr[col] = lookupTable[dataPtr[col]];

                dataPtr += data.Stride;
            }

            bitmap.UnlockBits(data);
        }
  
        /// <summary>
        /// Same byte-by-byte walk as Invert, using the gamma curve from CalculateGammaLookupTable.
        /// An out-of-range gammaAmount throws before the bitmap is locked.
        /// </summary>
        unsafe static public void Gamma(Bitmap bitmap, double gammaAmount)
        {
            byte[] lookupTable = CalculateGammaLookupTable(gammaAmount);

            BitmapData data = bitmap.LockBits(
                new Rectangle(Point.Empty, bitmap.Size),
                ImageLockMode.ReadWrite,
                bitmap.PixelFormat);

            byte* dataPtr = (byte*)data.Scan0;

            for (int row = 0; row < data.Height; ++row)
            {
                for (int col = 0; col < data.Stride; ++col)
                    dataPtr[col] = lookupTable[dataPtr[col]];

                dataPtr += data.Stride;
            }

            bitmap.UnlockBits(data);
        }
  
        /// <summary>
        /// The window side is 2*floor(radius/2)+1. Radius 3 gives a 3x3 window of 9 values, and the
        /// midpoint index floor(9/2)=4 picks the fifth smallest. Radius 0 or 1 gives a 1x1 window
        /// and leaves the image unchanged. Pixels within filterFrame of an edge keep their original
        /// values.
        /// </summary>
        static public void Median(Bitmap bitmap, int radius)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;

            int filterFrame = (int)Math.Floor((double)radius / 2);
            int filterSize = (filterFrame * 2) + 1;
            int filterMidpoint = (int)Math.Floor(filterSize * filterSize / (double)2);

            byte[] src = new byte[width * height];
            CopyFromBitmap(bitmap, src);

            // dst starts with only the border copied. Every interior pixel is overwritten by the
            // loop below.
            byte[] dst = GetPictureFrame(src, width, height, filterFrame);

            for (int row = filterFrame; row < height - filterFrame; row++)
            {
                for (int col = filterFrame; col < width - filterFrame; col++)
                {
                    int pixelIndex = GetPixelIndex(width, col, row);

                    List<byte> window = new List<byte>();
                    for (int k = 0; k < filterSize; k++)
                    {
                        // maskIndex starts at the left edge of window row k and steps right
                        // filterSize times.
                        int maskIndex = GetPixelIndex(width, col - filterFrame, row - filterFrame + k);
                        for (int l = 0; l < filterSize; l++)
                        {
                            window.Add(src[maskIndex]);
                            ++maskIndex;
                        }
                    }

                    window.Sort();

                    dst[pixelIndex] = window[filterMidpoint];
                }
            }

            CopyToBitmap(dst, bitmap);
        }
   
        /// <summary>
        /// Each pixel moves away from its selective mean by (pixel - mean) * (valid neighbours /
        /// window area) * amount/10. For example, radius 3 (9 cells) with all 9 valid, amount 10,
        /// pixel 100 and mean 90 gives 100 + 10 = 110.
        /// </summary>
        static public void UnsharpMask(Bitmap bitmap, int radius, int amount)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;

            byte[] src = new byte[width * height];
            CopyFromBitmap(bitmap, src);

            // divisors receives the count of in-range neighbours per pixel. It stays 0 on the
            // border frame, which SelectiveMeanPixels never visits, and wherever no neighbour fell
            // inside the thresholds.
            int[] divisors = new int[width * height];
            byte[] meanApply = SelectiveMeanPixels(src, width, height, divisors, radius, UnsharpBlackThreshold, UnsharpWhiteThreshold);

            byte[] dst = new byte[width * height];

            int filterFrame = (int)Math.Floor((double)radius / 2);
            int filterSize = (filterFrame * 2) + 1;
            float filterArea = filterSize * filterSize;

            for (int row = 0; row < height; ++row)
            {
                for (int col = 0; col < width; ++col)
                {
                    int pixelIndex = GetPixelIndex(width, col, row);

                    int divisor = divisors[pixelIndex];
                    float reducedValues;
                    // A zero count means there is no usable mean, so the pixel passes through
                    // unchanged.
                    if (divisor == 0)
                    {
                        // Threshold or extra white ignored.
                        reducedValues = src[pixelIndex];
                    }
                    else
                    {
                        // Few valid neighbours weaken the boost: 3 valid cells out of 9 scale the
                        // difference by one third.
                        reducedValues = (src[pixelIndex] - meanApply[pixelIndex]) * (divisor / filterArea);
                        reducedValues *= amount / 10.0f;
                        reducedValues += src[pixelIndex];
                    }

                    // The result is clamped to 0..255 before the cast. For example, 270 stores
                    // 255, and any fraction is truncated.
                    dst[pixelIndex] = (byte)Math.Max(0, Math.Min(255, reducedValues));
                }
            }

            CopyToBitmap(dst, bitmap);
        }
  
        /// <summary>
        /// "Unlicensed" is drawn white on black in a temporary 24bpp bitmap of the same size.
        /// Wherever that pixel is not black, its first byte is copied into the target, which is
        /// addressed as one byte per pixel.
        /// </summary>
        unsafe static public void WatermarkBitmap(Bitmap bitmap)
        {
            using (Bitmap srcBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb))
            {
                // Determine a font size that can fill the whole width of the image.
                using (Graphics g = Graphics.FromImage(srcBitmap))
                {
                    SizeF measuredString = SizeF.Empty;
                    int fontSize;
                    // The loop exits only when the size measured in the previous pass is at least
                    // as wide as the bitmap and no taller than it. For example, if 38 first
                    // reaches full width, fontSize ends at 40 and the text is drawn at 38.
                    for (fontSize = 4; (measuredString.Width < srcBitmap.Width) || (measuredString.Height > srcBitmap.Height); fontSize += 2)
                    {
                        using (Font font = new Font("Calibri", fontSize))
                        {
                            measuredString = g.MeasureString("Unlicensed", font);
                        }
                    }

                    // Draw the unlicensed message but reverse the growth of the last iteration.
                    using (Font font = new Font("Calibri", fontSize - 2))
                    {
                        // The black fill ensures that any non-zero pixel below comes from the
                        // text.
                        g.FillRectangle(Brushes.Black, 0, 0, srcBitmap.Width, srcBitmap.Height);

                        measuredString = g.MeasureString("Unlicensed", font);
                        // The text is centred by offsetting half the leftover width and height.
                        g.DrawString("Unlicensed", font, Brushes.White, new PointF((srcBitmap.Width - measuredString.Width) / 2, (srcBitmap.Height - measuredString.Height) / 2));
                    }
                }

                // The source is now a black screen with the watermark text.
                // Copy every pixel that is no longer black to the destination.
                BitmapData srcData = srcBitmap.LockBits(
                    new Rectangle(Point.Empty, srcBitmap.Size),
                    ImageLockMode.ReadWrite,
                    srcBitmap.PixelFormat);

                BitmapData dstData = bitmap.LockBits(
                    new Rectangle(Point.Empty, bitmap.Size),
                    ImageLockMode.ReadWrite,
                    bitmap.PixelFormat);

                byte* srcPtr = (byte*)srcData.Scan0;
                byte* dstPtr = (byte*)dstData.Scan0;

                for (int row = 0; row < srcData.Height; ++row)
                {
                    for (int col = 0; col < srcData.Width; ++col)
                    {
                        // Only the first byte of each 3-byte source pixel is tested and copied.
                        if (srcPtr[col * 3] != 0)
                            dstPtr[col] = srcPtr[col * 3];
                    }

                    srcPtr += srcData.Stride;
                    dstPtr += dstData.Stride;
                }

                srcBitmap.UnlockBits(srcData);
                bitmap.UnlockBits(dstData);
            }
        }

        /// <summary>
        /// Computes 255*(i/255)^(1/amount) and rounds by adding 0.5 before truncating. With amount
        /// 2 and index 64: 0.251^0.5 = 0.501, times 255 is 127.75, which becomes 128. Amounts above
        /// 1 brighten, below 1 darken, and 1 gives the identity table.
        /// </summary>
        private static byte[] CalculateGammaLookupTable(double amount)
        {
            if (amount < MinGamma || amount > MaxGamma)
                throw new ArgumentException();

            byte[] lookupTable = new byte[256];

            for (int index = 0; index < 256; ++index)
                lookupTable[index] = (byte)Math.Min(255, (int)(255.0 * Math.Pow(index / 255.0, 1.0 / amount) + 0.5));

            return lookupTable;
        }

        /// <summary>
        /// For each interior pixel, the mean of window values strictly between black and white uses
        /// truncating integer division. For example, six values summing to 600 give a mean of 100
        /// and a divisor of 6. With no value in range, the mean and divisor are both 0. Border
        /// pixels keep their source values from GetPictureFrame.
        /// </summary>
        private static byte[] SelectiveMeanPixels(byte[] src, int width, int height, int[] divisors, int radius, int black, int white)
        {
            int filterFrame = (int)Math.Floor((double)radius / 2);
            byte[] meanApply = GetPictureFrame(src, width, height, filterFrame);

            int filterSize = (filterFrame * 2) + 1;
         
            for (int row = filterFrame; row < height - filterFrame; ++row)
            {
                for (int col = filterFrame; col < width - filterFrame; ++col)
                {
                    int pixelIndex = GetPixelIndex(width, col, row);

                    int totalPixelValue = 0;
                    int validPixels = 0;
                    for (int filterRow = 0; filterRow < filterSize; ++filterRow)
                    {
                        int maskIndex = GetPixelIndex(width, col - filterFrame, row - filterFrame + filterRow);
                        for (int filterCol = 0; filterCol < filterSize; ++filterCol)
                        {
                            if (src[maskIndex] > black && src[maskIndex] < white)
                            {
                                totalPixelValue += src[maskIndex];
                                ++validPixels;
                            }

                            ++maskIndex;
                        }
                    }

                    if (validPixels != 0)
                        totalPixelValue /= validPixels;

                    meanApply[pixelIndex] = (byte)totalPixelValue;
                    divisors[pixelIndex] = validPixels;
                }
            }

            return meanApply;
        }

        /// <summary>
        /// Row-major packed index. With width 10, x 3 and y 2, it returns 23.
        /// </summary>
        private static int GetPixelIndex(int width, int x, int y)
        {
            return (y * width) + x;
        }

        /// <summary>
        /// For a 10x10 image with frame 2, this copies rows 0-1 and 8-9, plus columns 0-1 and 8-9
        /// of rows 2-7. With frame 0 nothing is copied and the array stays all zero.
        /// </summary>
        private static byte[] GetPictureFrame(byte[] src, int width, int height, int frame)
        {
            // Only the pixels of the outer frame of the bitmap are copied.
            // The inner pixels are left black.

            byte[] dst = new byte[width * height];

            for (int row = 0; row < frame; ++row)
            {
                for (int col = 0, offset = GetPixelIndex(width, 0, row); col < width; ++col, ++offset)
                    dst[offset] = src[offset];
            }

            for (int row = frame; row < height - frame; ++row)
            {
                for (int col = 0, offset = GetPixelIndex(width, 0, row); col < frame; ++col, ++offset)
                    dst[offset] = src[offset];

                for (int col = width - frame, offset = GetPixelIndex(width, width - frame, row); col < width; ++col, ++offset)
                    dst[offset] = src[offset];
            }

            for (int row = height - frame; row < height; ++row)
            {
                for (int col = 0, offset = GetPixelIndex(width, 0, row); col < width; ++col, ++offset)
                    dst[offset] = src[offset];
            }

            return dst;
        }

        /// <summary>
        /// Copies Width bytes from Scan0 + Stride*row into dst at Width*row, dropping the row
        /// padding. dst must hold Width*Height bytes.
        /// </summary>
        private static void CopyFromBitmap(Bitmap bitmap, byte[] dst)
        {
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadWrite, bitmap.PixelFormat);

            for (int row = 0; row < bitmap.Height; ++row)
            {
                Marshal.Copy(new IntPtr(bitmapData.Scan0.ToInt64() + bitmapData.Stride * row), 
                    dst, bitmap.Width * row, bitmap.Width);
            }

            bitmap.UnlockBits(bitmapData);
        }

        /// <summary>
        /// Inverse of CopyFromBitmap. Each row's padding bytes past Width are left as they were.
        /// </summary>
        private static void CopyToBitmap(byte[] src, Bitmap bitmap)
        {
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadWrite, bitmap.PixelFormat);

            for (int row = 0; row < bitmap.Height; ++row)
            {
                Marshal.Copy(src, bitmap.Width * row, new IntPtr(bitmapData.Scan0.ToInt64() + bitmapData.Stride * row),
                    bitmap.Width);
            }

            bitmap.UnlockBits(bitmapData);
        }

        /// <summary>
        /// buffer holds width*height 16-bit samples in packed rows, the layout AutoExposure.Apply
        /// works on; each pixel of the gray bitmap is its sample's high byte.
        /// </summary>
        unsafe static public Bitmap Create8BppIndexedGrayBitmap(int width, int height, IntPtr buffer)
        {
            // The gray palette makes a stored byte v display as colour (v, v, v).
            Bitmap bitmap = Create8BppIndexedGrayBitmap(width, height);

            BitmapData data = bitmap.LockBits(
                new Rectangle(Point.Empty, bitmap.Size),
                ImageLockMode.WriteOnly,
                bitmap.PixelFormat);

            ushort* srcPtr = (ushort*)buffer;
            byte* dstPtr = (byte*)data.Scan0;

            for (int row = 0; row < height; ++row)
            {
                for (int col = 0; col < width; ++col)
                    dstPtr[col] = (byte)(srcPtr[col] >> 8);

                // The source rows are packed at width samples each, while the destination rows
                // advance by Stride.
                srcPtr += width;
                dstPtr += data.Stride;
            }

            bitmap.UnlockBits(data);

            return bitmap;
        }

        private static Bitmap Create8BppIndexedGrayBitmap(int width, int height)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed);

            // Update the palette fort a gray colormap.
            ColorPalette palette = bitmap.Palette;
            for (int index = 0; index < 256; ++index)
                palette.Entries[index] = Color.FromArgb(index, index, index);
            
            // Bitmap.Palette returns a copy, so the edited palette takes effect only once it is
            // assigned back.
            bitmap.Palette = palette;

            return bitmap;
        }

        /// <summary>
        /// Returns true only for an 8bpp indexed bitmap whose first 256 palette entries form the
        /// exact gray ramp that Create8BppIndexedGrayBitmap writes.
        /// </summary>
        private static bool IsImage8BppIndexedGray(Bitmap bitmap)
        {
            if (bitmap.PixelFormat != PixelFormat.Format8bppIndexed)
                return false;

            ColorPalette palette = bitmap.Palette;

            for (int index = 0; index < 256; ++index)
            {
                if (palette.Entries[index] != Color.FromArgb(index, index, index))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A bitmap already in 24bpp format is cloned. Any other format is drawn at the same size
        /// into a new 24bpp bitmap. The caller owns the returned bitmap either way.
        /// </summary>
        private static Bitmap Create24BppRgbBitmap(Bitmap source)
        {
            if (source.PixelFormat == PixelFormat.Format24bppRgb)
                return (Bitmap)source.Clone();

            Bitmap result = new Bitmap(source.Width, source.Height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(source, 0, 0, result.Width, result.Height);
            }

            return result;
        }
    }
}
