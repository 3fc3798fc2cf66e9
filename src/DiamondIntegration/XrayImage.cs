/*
 * Holds one captured X-ray bitmap with its metadata and lazily builds two derived bitmaps. Each is
 * made on first read and cached until Dispose, which also releases the original.
 */
using System;
using System.Drawing;

namespace DiamondIntegration
{
	public class XrayImage : IDisposable
	{
		public string SerialNumber { get; set; }
		public Bitmap OriginalImage { get; set; }
		public DateTime AcquisitionDate { get; set; }
		public int Teeth { get; set; }
		public bool ApplyEnhancement { get; set; }

		private Bitmap _enhancedImage;
		private Bitmap _sharpenedImage;

		public Bitmap FinishedImage
		{
			get
			{
				// With enhancement off, the caller gets the original object itself, so Dispose
				// also disposes what was returned.
				if (!ApplyEnhancement)
				{
					return OriginalImage;
				}

				if (_enhancedImage != null)
				{
					return _enhancedImage;
				}

				// Settings are read only on this first build; later changes to them or to
				// ApplyEnhancement leave the cached copy as it is.
				_enhancedImage = NorviTo.BitmapUtility.CopyBitmap(OriginalImage);

				if (NorviTo.CaptureSettings.AutomationApplyGamma)
				{
					// The setting is divided by 100, so 120 passes 1.2.
					NorviTo.BitmapUtility.Gamma(_enhancedImage, NorviTo.CaptureSettings.AutomationGammaAmount / 100.0);
				}

				if (NorviTo.CaptureSettings.AutomationApplyPreSmoothing)
				{
					NorviTo.BitmapUtility.Median(_enhancedImage, NorviTo.CaptureSettings.AutomationPreSmoothingStrength);
				}

				if (NorviTo.CaptureSettings.AutomationApplySharpening)
				{
					NorviTo.BitmapUtility.UnsharpMask(_enhancedImage, NorviTo.CaptureSettings.AutomationSharpeningEffect, NorviTo.CaptureSettings.AutomationSharpeningStrength);
				}

				if (NorviTo.CaptureSettings.AutomationApplyPostSmoothing)
				{
					NorviTo.BitmapUtility.Median(_enhancedImage, NorviTo.CaptureSettings.AutomationPostSmoothingStrength);
				}

				return _enhancedImage;
			}
		}

		public Bitmap SharpenedImage
		{
			get
			{
				if (_sharpenedImage != null)
				{
					return _sharpenedImage;
				}

				// Built from FinishedImage, so its base is the original bitmap when enhancement is
				// off.
				_sharpenedImage = NorviTo.BitmapUtility.CopyBitmap(FinishedImage);
				NorviTo.BitmapUtility.UnsharpMask(_sharpenedImage, 15, 20);

				return _sharpenedImage;
			}
		}

		public void Dispose()
		{
			_enhancedImage?.Dispose();
			_sharpenedImage?.Dispose();
			OriginalImage?.Dispose();
		}
	}
}
