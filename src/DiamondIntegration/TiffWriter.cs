/*
 * Writes a bitmap, one byte per pixel, to an uncompressed single-page grayscale TIFF that carries
 * private tags for a tooth number, the acquisition time and an image-settings string. It can also
 * burn a white bar into the top-left corner. The static constructor registers the private tag
 * definitions with LibTiff before any file is opened. Each write advances a shared counter that
 * varies the settings string from file to file.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;
using NorviTo;

namespace DiamondIntegration
{
	public static class TiffWriter
	{
		private const TiffTag LastNameTag = (TiffTag)1793;
		private const TiffTag FirstNameTag = (TiffTag)1794;
		private const TiffTag DateOfBirthTag = (TiffTag)1795;
		private const TiffTag TeethTag = (TiffTag)1810;
		private const TiffTag AcquisitionDateTag = (TiffTag)1812;
		private const TiffTag ImageSettingsTag = (TiffTag)1814;
		private const TiffTag ImageSignatureTag = (TiffTag)1815;

		private static readonly Tiff.TiffExtendProc ParentExtender;
		private static int _calibrationStart;

		static TiffWriter()
		{
			_calibrationStart = 257;
			// SetTagExtender returns the previously installed extender. Keeping it lets
			// TagExtender chain to it, so other registered tags still work.
			ParentExtender = Tiff.SetTagExtender(TagExtender);
		}

		public static void WriteTiff(Bitmap bitmap, string path, int teeth, DateTime acquisitionDate, bool drawCalLine)
		{
			using (Tiff tiff = Tiff.Open(path, "w"))
			{
				tiff.SetField(TiffTag.IMAGEWIDTH, bitmap.Width);
				tiff.SetField(TiffTag.IMAGELENGTH, bitmap.Height);
				tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
				tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
				tiff.SetField(TiffTag.SUBFILETYPE, 0);
				tiff.SetField(TiffTag.COMPRESSION, Compression.NONE);
				tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
				// A tooth value of 0 means no Teeth tag is written.
				if (teeth != 0)
				{
					// The Teeth tag is defined with passCount true, so the count 1 must precede
					// the array.
					tiff.SetField(TeethTag, 1, new long[] { teeth });
				}
				tiff.SetField(AcquisitionDateTag, acquisitionDate.ToString("MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture));
				WriteMeasurementCalibration(tiff);

				BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
				byte[] scanline = new byte[bitmap.Width];
				// This is the bar length in pixels: 4000/39 ≈ 102.56 rounds to 103 when binned,
				// and 4000/19.5 ≈ 205.13 rounds to 205 otherwise.
				int lineLength = (int)Math.Round(4000d / (CaptureSettings.BinnedCapture ? 39d : 19.5));
				int lineThickness = 2;
				int lineOffset = 5;
				try
				{
					for (int row = 0; row < bitmap.Height; row++)
					{
						// Rows start at Scan0 plus Stride times the row index because rows can be
						// padded. Only Width bytes are copied.
						Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + data.Stride * row), scanline, 0, bitmap.Width);
						// The bar covers rows 5 through 7 inclusive and starts at column 5.
						if (drawCalLine && row >= lineOffset && row <= lineOffset + lineThickness)
						{
							for (int column = lineOffset; column < lineOffset + lineLength; column++)
							{
								scanline[column] = 255;
							}
						}
						tiff.WriteScanline(scanline, row);
					}
				}
				finally
				{
					bitmap.UnlockBits(data);
				}
				tiff.WriteDirectory();
			}
		}

		private static void WriteMeasurementCalibration(Tiff output)
		{
			// The counter cycles through 257 to 261. After 261 is written it becomes 262, and the
			// next call resets it to 257. The second value is always 70 higher, for example
			// "257,327".
			if (_calibrationStart > 261)
			{
				_calibrationStart -= 5;
			}
			output.SetField(ImageSignatureTag, "Dental Practice");
			output.SetField(ImageSettingsTag, string.Format("{0},{1}!1 0 0 255 255", _calibrationStart, _calibrationStart + 70));
			_calibrationStart++;
		}

		private static void TagExtender(Tiff tif)
		{
			// The ASCII tags take any length (-1). The Teeth tag holds exactly one LONG.
			TiffFieldInfo[] fieldInfo =
			{
				new TiffFieldInfo(LastNameTag, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, "LastName"),
				new TiffFieldInfo(FirstNameTag, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, "FirstName"),
				new TiffFieldInfo(DateOfBirthTag, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, "DateOfBirth"),
				new TiffFieldInfo(TeethTag, 1, 1, TiffType.LONG, FieldBit.Custom, false, true, "Teeth"),
				new TiffFieldInfo(AcquisitionDateTag, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, "AcquisitionDate"),
				new TiffFieldInfo(ImageSettingsTag, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, "ImageSettings"),
				new TiffFieldInfo(ImageSignatureTag, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, "ImageSignature")
			};
			tif.MergeFieldInfo(fieldInfo, fieldInfo.Length);
			ParentExtender?.Invoke(tif);
		}
	}
}
