/*
 * Draws rulers along the top and left edges of a framework element as a WPF adorner: two light
 * gray 20-unit strips set off from the content by thin black lines, with optional tick marks every
 * 20 units. SetTicksShown switches the ticks on or off and asks for a repaint. OnRender redraws
 * everything from the element's current actual size and uses the static drawTick helper for each
 * mark.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IxteTia.FormEditor
{
    public class SketchRulerAdorner : Adorner
    {
        /// <summary>
        /// Sets both the spacing between ticks and the thickness of each ruler strip, in
        /// device-independent units; the first tick sits at twice this value, 40, clear of the
        /// corner square.
        /// </summary>
        private const int tickResolution = 20;
        private const int largeTickDensity = 5;
        /// <summary>
        /// These are fractions of tickResolution, so a large tick is 10 units long and a small one
        /// 4.
        /// </summary>
        private const double largeTickLength = 0.5;
        private const double smallTickLength = 0.2;
        private FrameworkElement adornedElement;
        /// <summary>
        /// Ticks stay hidden until SetTicksShown(true) is called.
        /// </summary>
        private bool drawTicks = false;
        public SketchRulerAdorner(FrameworkElement adornedElement) : base(adornedElement) {
            this.adornedElement = adornedElement;
        }

        /// <summary>
        /// Only an actual change calls InvalidateVisual, so repeated calls with the same value
        /// cause no repaint.
        /// </summary>
        public void SetTicksShown(bool showTicks) {
            if (this.drawTicks != showTicks) {
                this.drawTicks = showTicks;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// With xTick true this draws a vertical mark on the top ruler at x = pos; with false, a
        /// horizontal mark on the left ruler at y = pos. Either way the mark ends on the ruler's
        /// inner edge at 20 and reaches outward, so a large tick spans 10 to 20 and a small one 16
        /// to 20.
        /// </summary>
        private static void drawTick(Pen pen, DrawingContext drawingContext, bool xTick, double pos, bool largeTick) {
            if (xTick) {
                drawingContext.DrawLine(pen, new Point(pos, tickResolution*(1-(largeTick ? largeTickLength : smallTickLength))), new Point(pos, tickResolution));
            } else {
                drawingContext.DrawLine(pen, new Point(tickResolution * (1 - (largeTick ? largeTickLength : smallTickLength)), pos), new Point(tickResolution, pos));
            }
        }

        protected override void OnRender(DrawingContext drawingContext) {
            Brush rulerBrush = Brushes.Gainsboro;
            Brush rulerBorderBrush = Brushes.Black;
            int rulerThickness = tickResolution;
            int rulerLength = tickResolution;
            double rulerBorderThickness = 0.4;

            // The left strip spans the full height and the top strip the full width, so both cover
            // the 20 by 20 corner square.
            drawingContext.DrawRectangle(rulerBrush, null, new Rect(new Point(0, 0), new Size(rulerThickness, this.adornedElement.ActualHeight)));
            drawingContext.DrawRectangle(rulerBrush, null, new Rect(new Point(0, 0), new Size(this.adornedElement.ActualWidth, rulerLength)));
            
            //Add border to separate ruler from main canvas
            drawingContext.DrawLine(new Pen(rulerBorderBrush, rulerBorderThickness), new Point(rulerThickness - rulerBorderThickness, rulerLength - rulerBorderThickness), new Point(this.adornedElement.ActualWidth, rulerLength - rulerBorderThickness));
            // With the line above, this forms an L that starts at (19.6, 19.6), inset by the
            // border thickness, and runs along the strips' inner edges.
            drawingContext.DrawLine(new Pen(rulerBorderBrush, rulerBorderThickness), new Point(rulerThickness - rulerBorderThickness, rulerLength - rulerBorderThickness), new Point(rulerThickness - rulerBorderThickness, this.adornedElement.ActualHeight));
            
            if (drawTicks) {
                Pen rulerBorderPen = new Pen(Brushes.Gray, 0.3);
                rulerBorderPen.DashStyle = System.Windows.Media.DashStyles.Solid;
                // Outlines the inner sides of the corner square in gray, only when ticks are
                // shown.
                drawingContext.DrawLine(rulerBorderPen, new Point(0, tickResolution), new Point(tickResolution, tickResolution));
                drawingContext.DrawLine(rulerBorderPen, new Point(tickResolution, 0), new Point(tickResolution, tickResolution));

                Pen tickPen = new Pen(Brushes.Gray, 1);
                tickPen.DashStyle = System.Windows.Media.DashStyles.Solid;

                // Both axes share one counter. Position is 20 × (ticksDrawn + 1) and a tick is
                // large when ticksDrawn is a multiple of 5, so large ticks line up on both rulers
                // at 120, 220, 320 and so on.
                double currentPosition = tickResolution*2;
                int ticksDrawn = 1;
                // The loop runs until the position passes the larger dimension, and each axis is
                // drawn only within its own extent, so a 300-wide, 100-tall element gets top ticks
                // up to 280 and left ticks up to 80.
                while (currentPosition < this.adornedElement.ActualWidth || currentPosition < this.adornedElement.ActualHeight) {
                    bool largeTick;
                    if (ticksDrawn % largeTickDensity == 0) {
                        largeTick = true;
                    } else {
                        largeTick = false;
                    }
                    if (currentPosition < this.adornedElement.ActualWidth) {
                        drawTick(tickPen, drawingContext, true, currentPosition, largeTick);
                    }
                    if (currentPosition < this.adornedElement.ActualHeight)
                    {
                        drawTick(tickPen, drawingContext, false, currentPosition, largeTick);
                    }
                    currentPosition = currentPosition + tickResolution;
                    ticksDrawn += 1;
                }
            }
        }
    }
}
