using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
namespace NorviTo
{
    public static class PaintUtility
    {
        /// <summary>
        /// These settings stay on g after the call, so later drawing with it is also affected.
        /// </summary>
        public static void SetHighQualityPaint(Graphics g) {
			g.CompositingQuality = CompositingQuality.HighQuality;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.SmoothingMode = SmoothingMode.HighQuality;
			g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
		}

        /// <summary>
        /// Returns the largest scale that keeps the whole bitmap inside destSize; e.g. 400x100 into
        /// 200x200 gives 0.5, since the width-limited height of 50 fits.
        /// </summary>
        public static float CalculateZoomToFitRatio(Size bitmapSize, SizeF destSize) {
			// There are a couple ways of making this calculation (by X dimension first
			// or by Y dimension first).  Calculate both and see which dimension the
			// bitmap fits into completely.  (By doing this we can handle images with
			// extreme aspect ratios.)
			if(destSize.Width  / bitmapSize.Width * bitmapSize.Height <= destSize.Height)
				return destSize.Width / bitmapSize.Width;
			else
				return destSize.Height / bitmapSize.Height;
		}

        public static void DrawBitmapInsideRectangle(Graphics g, Bitmap bitmap, RectangleF rectangle, bool allowUpsizing) {
			// Calculate the actual image size rectangle.
			RectangleF sourceRect = new RectangleF(0, 0,
				                                   bitmap.Width, bitmap.Height);

			// Calculate the zoom-to-fit destination rectangle.
			RectangleF destRect = rectangle;
			float zoomToFitRatio = CalculateZoomToFitRatio(bitmap.Size, destRect.Size);
			// With upsizing off, a small bitmap keeps its native size.
			if(allowUpsizing == false && zoomToFitRatio > 1.0)
				zoomToFitRatio = 1.0f;
			// Centres the scaled image; in the example above it is 200x50, placed 75 down.
			destRect = new RectangleF((destRect.X) + (destRect.Width - (bitmap.Width * zoomToFitRatio)) / 2.0f,
				                      (destRect.Y) + (destRect.Height - (bitmap.Height * zoomToFitRatio)) / 2.0f,
									  bitmap.Width * zoomToFitRatio,
									  bitmap.Height * zoomToFitRatio);

			// Paint the bitmap.
			g.DrawImage(bitmap, destRect, sourceRect, GraphicsUnit.Pixel);
		}
	}
}
