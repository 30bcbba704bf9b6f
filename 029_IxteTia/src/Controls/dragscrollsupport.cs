/*
 * Scrolls a ScrollViewer while the mouse is dragged within Tolerance pixels of an edge of its
 * visible area. Start runs a stopwatch and stores the speed. Each ScrollOnMouseDrag call reads
 * MaxScroll, which turns the time since the previous read into a step limit, and then scrolls
 * vertically and horizontally toward the nearby edge. Stop resets the watch, so drag events do
 * nothing until Start is called again.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxteTia.Controls
{
	public class DragScrollSupport
	{
	    private readonly ScrollViewer scroller;

		private readonly Stopwatch dragWatch;
		private long lastScrollTime;
		private double speed;

		public double Tolerance { get; private set; }

		public DragScrollSupport(ScrollViewer scroller, double tolerance)
		{
			dragWatch = new Stopwatch();
			Tolerance = tolerance;
		    this.scroller = scroller;
		}

		private bool IsRunning => dragWatch.IsRunning;

		private double MaxScroll
		{
			get
			{
				if (!IsRunning)
					return 0;

				var endTime = dragWatch.ElapsedMilliseconds;
				// Step = milliseconds since the last read × speed / 100, capped at Tolerance. For
				// example, speed 50 and 40 ms elapsed give 20 px, and with Tolerance 30 the step
				// stays 20. Reading the property advances lastScrollTime, which is why it is read
				// once per event.
				var diff = Math.Min(Tolerance, (endTime - lastScrollTime) * speed / 100);
				lastScrollTime = endTime;
				return diff;
			}
		}


		public void Start(double speed)
		{
			dragWatch.Start();
			lastScrollTime = 0;
			this.speed = speed;
		}

		public void Stop()
		{
			dragWatch.Reset();
		}


		public void ScrollOnMouseDrag(MouseEventArgs e)
		{
			if (!IsRunning)
				return;

            var curScrollControl = scroller.Content as FrameworkElement;

            if (curScrollControl == null)
                return;

            var draggingPos = e.GetPosition(curScrollControl);

            var pixelsToScroll = MaxScroll;

			var verticalPos = scroller.VerticalOffset;
            // reference to the bottom of the visible part
			var verticalPosBottom = scroller.VerticalOffset + scroller.ActualHeight;
			var verticalHeight = curScrollControl.ActualHeight;
			// Scrolls down only if content lies below the visible bottom and the pointer is within
			// Tolerance of it. The new offset never puts the bottom past pointer + Tolerance. For
			// example, offset 100 and height 200 put the bottom at 300; pointer 290, Tolerance 20
			// and step 15 give min(115, 110) = 110.
			if (verticalPosBottom < verticalHeight && verticalPosBottom - draggingPos.Y < Tolerance)
			{
                scroller.ScrollToVerticalOffset(Math.Min(scroller.VerticalOffset + pixelsToScroll, 
                    scroller.VerticalOffset + Tolerance - verticalPosBottom + draggingPos.Y));
			}
			else if (verticalPos > 0 && draggingPos.Y - verticalPos < Tolerance)
			{
                // Scrolls up by at most the step, but not to an offset above pointer Y −
                // Tolerance.
                scroller.ScrollToVerticalOffset(Math.Max(
                    scroller.VerticalOffset - pixelsToScroll,
                    draggingPos.Y - Tolerance));
			}

            var horizontalPos = scroller.HorizontalOffset;
            // reference to the end of the visible part
            var horizontalPosEnd = scroller.HorizontalOffset + scroller.ActualWidth;
            var horizontalWidth = curScrollControl.ActualWidth;
			// Uses the same edge test and limits as the vertical case, based on widths and X
			// positions.
			if (horizontalPosEnd < horizontalWidth && horizontalPosEnd - draggingPos.X < Tolerance)
			{
                scroller.ScrollToHorizontalOffset(
                    Math.Min(scroller.HorizontalOffset + pixelsToScroll,
                    scroller.HorizontalOffset + Tolerance - horizontalPosEnd + draggingPos.X));
			}
			else if (horizontalPos > 0 && draggingPos.X - horizontalPos < Tolerance)
			{
                scroller.ScrollToHorizontalOffset(
                    Math.Max(scroller.HorizontalOffset - pixelsToScroll,
                    draggingPos.X - Tolerance));
			}
		}
	}
}
