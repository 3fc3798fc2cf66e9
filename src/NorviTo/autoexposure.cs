using System.Drawing;
using System.Linq;
using BitFactory.Logging;

namespace NorviTo
{
    // Expose an image using a histogram-based equalization and anatomy adjustment
    public static class AutoExposure
    {
        /// <summary>
        /// Tables and the histogram have one entry per 16-bit value, 0 to MaxPixelIntensity, so any
        /// ushort pixel indexes them directly.
        /// </summary>
        private const int MaxPixelIntensity = 0XFFFF;
        private const int NumPixelIntensities = 256 * 256;
        /// <summary>
        /// A mask byte equal to this marks a pixel as inactive; any other value counts as active.
        /// </summary>
        private const int MaskInactiveValue = 0xFF;

        private const double EqPercent = 0.005;
        private const double AnatomySearchWindowDivisor = 32;
        private const double AdjustmentOffsetPercent = 2.0 / 6.0;
        /// <summary>
        /// This is 0.75 of full scale, 49151.25, and every adjustment point's Y is at least this.
        /// </summary>
        private const double AdjustmentBaseIntensity = MaxPixelIntensity * 0.75;
        private const double AdjustmentPercent = 0.25;

        /// <summary>
        /// Error and debug paths call Logger without a null check, so it must be set before Apply
        /// runs.
        /// </summary>
        public static CompositeLogger Logger
        {
            private get;
            set;
        }

        /// <summary>
        /// image must hold width*height 16-bit pixels and mask width*height bytes in the same
        /// packed row order; only image is written, in place.
        /// </summary>
        unsafe public static void Apply(System.IntPtr image, System.IntPtr mask, int width, int height, bool fillInactiveArea = false)
        {
            ushort* intPtrToImagePixels = (ushort*)image;
            byte* intPtrToMaskPixels = (byte*)mask;

            Apply(intPtrToImagePixels, intPtrToMaskPixels, width, height, fillInactiveArea);
        }

        unsafe private static void Apply(ushort *image, byte *mask, int width, int height, bool fillInactiveArea)
        {
            // Analyze the intensity histogram.
            // Disregard pixels that are not active (e.g. background)
            var totalPixels = width * height;
            var histogram = new int[NumPixelIntensities];
            int activePixels = PopulateHistogram(image, mask, totalPixels, histogram);
            // With every pixel masked out the image is returned unchanged.
            if (activePixels == 0)
            {
                Logger.LogError("No active pixels to assess for auto exposure.");
                return;
            }

            // Identify the intensity that defines the eq percentage.
            // This is the intensity that accounts for cutting out the
            // starting percentage of the intensity histogram.
            int eqValue = CalculateEqValue(activePixels, histogram);
            // An eqValue of 0 leaves no input range to stretch, so the image is left unchanged.
            if (eqValue == 0)
            {
                Logger.LogError("Unable to percentage equalize the image.");
                return;
            }

            // Create a lookup table for a linear transformation of intensities.
            // The eqValue intensity will be the new upper range.
            ushort[] lookupTable = CreateEqLookupTable(eqValue);

            // Identify the end boundary for the anatomic part of the image.
            // This is identified by finding a minimum in the intensity histogram
            // that may represent the boundary or dividing line between the
            // anatomic part and any leftover collimated part around it.
            var anatomyBoundary = CalculateAnatomyBoundary(eqValue, histogram);
            // CalculateAnatomyBoundary returns eqValue itself when no drop in the histogram is
            // found, so equality means no anatomy region.
            if (anatomyBoundary != eqValue)
            {
                // Identify the anatomic part's center-line value.
                // This is the intensity in the middle of the histogram from the start to the anatomic boundary.
                var anatomyCenterValue = CalculateAnatomyCenterValue(anatomyBoundary, histogram);

                // Identify the point required for the anatomic center intensity value
                // to be mapped to half way between the limits of dark and light after undergoing
                // equalization (linear transformation).
                var adjustmentPoint = CalculateAdjustmentPoint(anatomyCenterValue, eqValue);
                // Point.Empty means the anatomy centre already maps to mid-grey or brighter; a
                // computed point never equals it because its Y is at least
                // AdjustmentBaseIntensity.
                if (adjustmentPoint != Point.Empty)
                {
                    // Create a different lookup table for a nonlinear transformation of intensities.
                    // The adjustment point provides a custom way to scale the equalized intensities.
                    // This is performed purely so the image eye catching and aesthetically pleasing to anatomic viewers.
                    var adjustmentLookupTable = CreateAdjustmentLookupTable(adjustmentPoint);

                    // Compose each table.
                    // This consolidates them into a master table.
                    for (var i = 0; i < MaxPixelIntensity; i++)
                    {
                        // Feeding the equalized output through the adjustment table gives one
                        // table equal to applying both in turn.
                        lookupTable[i] = adjustmentLookupTable[lookupTable[i]];
                    }
                }
                else
                {
                    // Equalized image left as is
                    // This will look darker than images where anatomy adjust is performed.
                    Logger.LogDebug("No anatomic region adjustment needed.");
                }
            }
            else
            {
                // Unable to find anatomic region of interest.
                // This could be caused by the image lacking enough pixels with certain intensities.
                // This also happens if an image is already equalized and reapplied or tranformed in some way that keeps this attribute the same.
                Logger.LogDebug("Anatomic region of interest could not be found in the image.");
            }

            // Inactive pixels are painted full white here; otherwise they keep their raw values.
            if (fillInactiveArea)
            {
                for (var i = 0; i < totalPixels; i++)
                {
                    image[i] = (mask[i] == MaskInactiveValue) ? (ushort)MaxPixelIntensity : lookupTable[image[i]];
                }
            }
            else
            {
                for (var i = 0; i < totalPixels; i++)
                {
                    if (mask[i] != MaskInactiveValue)
                    {
                        image[i] = lookupTable[image[i]];
                    }
                }
            }
        }
        /// <summary>
        /// Counts are added without clearing histogram, so it expects a freshly zeroed array.
        /// </summary>
        unsafe private static int PopulateHistogram(ushort *image, byte *mask, int totalPixels, int[] histogram)
        {
            var activePixels = 0;

            for (var i = 0; i < totalPixels; i++)
            {
                if (mask[i] != MaskInactiveValue)
                {
                    ++histogram[image[i]];
                    ++activePixels;
                }
            }

            return activePixels;
        }

        private static int CalculateEqValue(int activePixels, int[] histogram)
        {
            var result = MaxPixelIntensity;
            // Example: 1,000,000 active pixels give a cutoff of 5000, so roughly the brightest
            // 0.5% end up at or above eqValue and clip to white. With fewer than about 100 active
            // pixels the cutoff rounds to 0 and eqValue stays MaxPixelIntensity.
            var cutoff = (int)System.Math.Round(activePixels * EqPercent);

            // Scans from the brightest bin down; the result is the first intensity where the
            // running count from the top reaches the cutoff.
            for (int i = 0, j = MaxPixelIntensity; j > -1; j--)
            {
                i += histogram[j];

                if (i >= cutoff)
                {
                    result = j;
                    break;
                }
            }

            return result;
        }

        private static ushort[] CreateEqLookupTable(int eqValue)
        {
            var lookupTable = new ushort[NumPixelIntensities];

            // Create the linear transformation from the equalization intensity,
            // the darkest it wants to be, to the maximum, the brightest.
            var eqStart = new Point(0, 0);
            // Inputs 0..eqValue stretch linearly to 0..MaxPixelIntensity; with eqValue 13107 the
            // slope is 5, so 1000 maps to 5000.
            var eqEnd = new Point(eqValue, MaxPixelIntensity);
            var eqMax = new Point(MaxPixelIntensity, MaxPixelIntensity);

            // Create a new lookup table with the new intensity scale
            // Draw the equalization curve into the lookup table.
            // All pixels above the eqValue are set to the max.
            PlotLookupLine(lookupTable, eqStart, eqEnd);
            // This segment is flat at MaxPixelIntensity, clipping everything brighter than eqValue
            // to white; its first entry rewrites eqValue with the same value.
            PlotLookupLine(lookupTable, eqEnd, eqMax);

            return lookupTable;
        }

        private static int CalculateAnatomyBoundary(int eqValue, int[] histogram)
        {
            var anatomyBoundary = eqValue;

            // Window size for looking for a minimum
            var searchWindow = (int)System.Math.Round(eqValue / AnatomySearchWindowDivisor);

            // intervalMax is the largest window sum seen so far while scanning down from eqValue;
            // each window covers the searchWindow bins just below i.
            var intervalMax = 0;

            // Only search for a minimum between the upper bound, eqValue,
            // and half the equalization value.
            for (var i = eqValue; i >= (eqValue / 2); i--)
            {
                // Sum the intensities of a histogram window to find the
                // least number of pixels at the part where the intensities
                // transition from the collimated part to the anatomic part
                var minSum = histogram.Skip(i - searchWindow).Take(searchWindow).Sum();

                // Find the center value of the histogram where the intensities transition
                // from the collimated to anatomic part.
                // This does not reach the absolute minimum of the histogram which might
                // exist past the dividing value between the parts.
                if (intervalMax < minSum)
                {
                    intervalMax = minSum;
                }
                else if ((minSum * 2) < intervalMax)
                {
                    // The boundary is where a window first holds less than half the running
                    // maximum, placed at that window's lower edge. If no such drop occurs down to
                    // eqValue/2, eqValue is returned.
                    anatomyBoundary = i - searchWindow;
                    break;
                }
            }

            return anatomyBoundary;
        }

        private static int CalculateAnatomyCenterValue(int anatomyBoundary, int[] histogram)
        {
            var anatomyCenterValue = 0;

            // anatomyCenter becomes half the pixel count below the boundary, so the loop returns
            // the median intensity of that range; an empty range gives a target of 0 and returns
            // 0.
            var anatomyCenter = histogram.Take(anatomyBoundary).Sum();
            anatomyCenter /= 2;

            // Intensity in the middle area of the histogram
            // This might not exist in all histograms or images
            // if the image lacks a lot of pixels around this area.
            for (int i = 0, j = 0; j < anatomyBoundary; j++)
            {
                i += histogram[j];

                if (i >= anatomyCenter)
                {
                    anatomyCenterValue = j;
                    break;
                }
            }

            return anatomyCenterValue;
        }

        private static Point CalculateAdjustmentPoint(int anatomyCenterValue, int eqValue)
        {
            var result = Point.Empty;

            var eqIntensityScale = (double)MaxPixelIntensity / eqValue;
            // Maps the centre into equalized space: with eqValue 32768 a centre of 4000 becomes
            // 8000.
            var equalizedAnatomyCenterValue = (int)System.Math.Round(anatomyCenterValue * eqIntensityScale);

            // Only centres below mid-grey get a point; brighter ones keep Point.Empty and the
            // plain equalized table.
            if (equalizedAnatomyCenterValue < (MaxPixelIntensity / 2))
            {
                var anatomyCenterIntensity = (double)equalizedAnatomyCenterValue;
                // offsetIntensity lies one third of the way from the centre to 32767.5. Example:
                // centre 8000 gives offset about 16255.8, ratio about 0.4921, X about 26189 and Y
                // about 53215, so inputs near 26189 are lifted toward 53215.
                var offsetIntensity = anatomyCenterIntensity + (((MaxPixelIntensity / 2) + 0.5) - anatomyCenterIntensity) * AdjustmentOffsetPercent;
                var offsetIntensityCalc = anatomyCenterIntensity / offsetIntensity;

                // These are coordinates in the new intensity space 0 - MaxPixelIntensity
                // They are stored in a point as an X and Y coordinate.
                result.X = (int)System.Math.Round(AdjustmentBaseIntensity * offsetIntensityCalc + anatomyCenterIntensity * AdjustmentPercent);
                // Y never drops below AdjustmentBaseIntensity because offsetIntensity is not
                // negative.
                result.Y = (int)System.Math.Round(AdjustmentBaseIntensity + offsetIntensity * AdjustmentPercent);
            }

            return result;
        }

        private static ushort[] CreateAdjustmentLookupTable(Point adjustmentPoint)
        {
            var lookupTable = new ushort[NumPixelIntensities];

            // Get pixels for adjustment curve
            Point adjStart = new Point(0, 0);
            Point adjEnd = new Point(MaxPixelIntensity, MaxPixelIntensity);

            // Integer division puts this three quarters of the way from the origin: (26189, 53215)
            // gives (19642, 39912).
            var adjQuarterPoint = new Point(adjustmentPoint.X - adjustmentPoint.X / 4, adjustmentPoint.Y - adjustmentPoint.Y / 4);

            // Draw the adjustment curve from the start to the adjust point.
            // The focus here is a more aesthetically pleasing result for anatomic viewers.
            // A line is used to get up to the 1/4 point before drawing the curve
            // through the adjustment point itself to the maximum.
            PlotLookupLine(lookupTable, adjStart, adjQuarterPoint);
            // The curve continues from the end of the line and finishes at (MaxPixelIntensity,
            // MaxPixelIntensity); it bends toward adjustmentPoint but need not pass through it.
            PlotLookupCurve(lookupTable, adjQuarterPoint, adjustmentPoint, adjEnd);

            return lookupTable;
        }

        /// <summary>
        /// Writes every entry from startPoint.X to endPoint.X inclusive and leaves the rest
        /// untouched; if startPoint.X exceeds endPoint.X nothing is written. A line of one entry
        /// takes startPoint.Y.
        /// </summary>
        private static void PlotLookupLine(ushort[] lookupTable, Point startPoint, Point endPoint)
        {
            var slope = endPoint.X == startPoint.X ? 0d : (double)(endPoint.Y - startPoint.Y) / (endPoint.X - startPoint.X);
            for (var i = startPoint.X; i <= endPoint.X; i++)
            {
                // This is the classic point-slope formula without needing a y-intercept
                lookupTable[i] = (ushort)System.Math.Round(slope * (i - startPoint.X) + startPoint.Y);
            }
        }

        private static void PlotLookupCurve(ushort[] lookupTable, Point startPoint, Point controlPoint, Point endPoint)
        {
            var slope1 = (double)(controlPoint.Y - startPoint.Y) / (controlPoint.X - startPoint.X);
            var slope2 = (double)(endPoint.Y - controlPoint.Y) / (endPoint.X - controlPoint.X);

            //  Check to determine whether the slope is steep or not.
            if (System.Math.Abs(slope1) <= System.Math.Abs(slope2))
            {
                // The slope is not steep so use the x-value regardless of resulting in a curve that starts at a low vertical value.

                var xSegmentLength = endPoint.X - startPoint.X;
                // At t = 0 the value is startPoint.Y with slope1 as its initial slope; at t = 1
                // adjustY + adjustYSlope + startPoint.Y equals endPoint.Y, so the curve meets both
                // neighbouring segments.
                var adjustY = endPoint.Y - startPoint.Y - xSegmentLength * slope1;
                var adjustYSlope = xSegmentLength * slope1;

                // Iterate over the curve to calculate and set the values between the start and end points.
                // Perform a quadratic curve transformation starting at the start point.
                for (var i = 0; i <= xSegmentLength; i++)
                {
                    var t = (double)i / xSegmentLength;
                    lookupTable[startPoint.X + i] = (ushort)System.Math.Round(adjustY * System.Math.Pow(t, 2) + adjustYSlope * t + startPoint.Y);
                }
            }
            else
            {
                // The slope is steep so use the y-value and inverse the typical graphing behavior.
                // This is resolved by performing a simple transpose of x and y, so we are
                // calculating a curve with a y-intercept instead of an x-intercept.

                var transposedLookupTable = new ushort[NumPixelIntensities];
                // Swapping axes inverts both slopes, so the nested call sees the shallower first
                // slope and takes the first branch instead of recursing again.
                PlotLookupCurve(transposedLookupTable, new Point(startPoint.Y, startPoint.X), new Point(controlPoint.Y, controlPoint.X), new Point(endPoint.Y, endPoint.X));

                // Transpose the lookup table again when choosing lines.
                // Instead of translating the table we lazily reuse the line-drawing function.
                var x1 = transposedLookupTable[startPoint.Y];
                // transposedLookupTable maps each output value to an input value; consecutive
                // output values are joined by lines in the real table.
                var y1 = startPoint.Y;

                // This processes the result of the curve transposed.
                for (var i = startPoint.Y + 1; i <= endPoint.Y; i++)
                {
                    var x2 = transposedLookupTable[i];

                    // The "real" line is drawn here
                    if (x1 < x2)
                    {
                        // Lines are always drawn left to right; equal x values would make a
                        // vertical line and are skipped.
                        PlotLookupLine(lookupTable, new Point(x1, y1), new Point(x2, i));
                    }
                    else if (x1 > x2)
                    {
                        PlotLookupLine(lookupTable, new Point(x2, i), new Point(x1, y1));
                    }

                    x1 = x2;
                    y1 = i;
                }
            }
        }
    }
}
