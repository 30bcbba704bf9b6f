/*
 * Turns an integer distribution into a filled black polygon on a WPF canvas. Assigning Distr
 * immediately rebuilds HistogramPoints as a stepped outline, so the points are ready before Draw
 * runs. Draw then adds a Polygon that stretches those points to the canvas width and to its height
 * minus the top margin.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media;


using Rennetor.NData;

namespace IxteTia.Util
{
    public class QualityHistogramPainter : Painter {
        private int[] distr;
        public int[] Distr
        {
            get { return distr; }
            set
            {
                distr = value;
                // Null or empty input gives an empty collection, so the polygon draws nothing.
                HistogramPoints = ConvertToHorVerPointCollection(value);
            }
        }

        private int Margin { get; set; }
        private int ExtraMargin { get; set; }

        // holds the points used for drawing
        public PointCollection HistogramPoints { get; protected set; }

        // smoothing
        private readonly bool PerformHistogramSmoothing = true;

        public QualityHistogramPainter(Rennetor.NData.NQualityHistogramPainter np)
        {
            Distr = np.Distr;

            Margin = np.Margin;
            ExtraMargin = np.Margin;
        }

        public override void Draw(Canvas csg)
        {
            // qual margins
            double qualityCanvasTopMargin = Math.Max(Margin, 0);
            double qualityCanvasBottomMargin = Math.Max(ExtraMargin, 0);

            // Histogram
            double HistogramCanvasWidth = Math.Max(0, (int)csg.ActualWidth);
            // Only the top margin is subtracted, matching the polygon's top Thickness so it fits
            // below that margin.
            double HistogramCanvasHeight = Math.Max(0, (int)csg.ActualHeight - (int)qualityCanvasTopMargin);

            // Stretch.Fill scales the raw bin-index and count coordinates to the given size, so
            // the points need no pixel conversion.
            csg.Children.Add(new Polygon()
            {
                Points = HistogramPoints,
                Width = HistogramCanvasWidth,
                Height = HistogramCanvasHeight,
                Margin = new Thickness(0, qualityCanvasTopMargin, 0, 0),
                Stretch = Stretch.Fill,
                Fill = Brushes.Black,
                Opacity = 0.9,
            });
        }

        private PointCollection ConvertToHorVerPointCollection(int[] values)
        {
            if (values == null || values.Length == 0)
            {
                return new PointCollection(0);
            }

            int maxVal = values.Max();
            int counter = 0;

            PointCollection retValue = new PointCollection();
            // Starts on the baseline. The y value is maxVal minus the count because canvas y grows
            // downward, so the tallest bin reaches y = 0.
            retValue.Add(new System.Windows.Point( counter, maxVal));

            for (int i = 0; i < values.Length; i++)
            {
                // Each bin adds a flat step from x = i to i + 1. For {2, 5} the outline is
                // (0,5),(0,3),(1,3),(1,0),(2,0),(2,5).
                retValue.Add(new System.Windows.Point(counter++, maxVal - values[i]));
                retValue.Add(new System.Windows.Point( counter, maxVal - values[i]));
            }

            retValue.Add(new System.Windows.Point(counter++, maxVal));

            return retValue;
        }

        private PointCollection ConvertToPointCollection(int[] values)
        {
            if (values == null || values.Length == 0) {
                return new PointCollection(0);
            }
            if(PerformHistogramSmoothing)
            {
                values = SmoothHistogram(values);
            }
            
            int maxVal = values.Max();

            PointCollection retValue = new PointCollection();
            retValue.Add(new System.Windows.Point(0, maxVal));

            for(int i = 0; i < values.Length; i++)
            {
                // One point per bin, joined by straight lines, closed to the baseline at x = 0 and
                // x = Length - 1.
                retValue.Add(new System.Windows.Point(i, maxVal - values[i]));
            }

            retValue.Add(new System.Windows.Point(values.Length-1, maxVal));

            return retValue;
        }        

        private int[] SmoothHistogram(int[] originalValues)
        {
            int[] newValues = new int[originalValues.Length];
            double[] mask = { 0.25, 0.5, 0.25 };

            // Weights each value with its two neighbours and truncates. The first and last entries
            // stay 0, and arrays shorter than three come back all zeros. For {4, 8, 4} the result
            // is {0, 6, 0}.
            for(int i = 1; i < originalValues.Length - 1; i++)
            {
                double newVal = 0;
                for (int j = 0; j < mask.Length; j++)
                    newVal += originalValues[i - 1 + j] * mask[j];

                newValues[i] = (int)newVal;
            }           

            return newValues;
        }
    }
}
