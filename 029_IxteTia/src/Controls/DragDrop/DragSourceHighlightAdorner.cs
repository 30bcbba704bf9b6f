/*
 * Draws a copy of a drag source's items that follows the mouse. The constructor clones each given
 * ContentPresenter's content and template into new presenters, keeping the given visibility.
 * MeasureOverride and ArrangeOverride stack these clones in one direction. UpdatePosition stores
 * the current mouse point, and GetDesiredTransform offsets the whole stack by the mouse's travel
 * since the drag began. It also adds the first presenter's offset inside the adorned element, so
 * the copy starts over the original items.
 */
namespace IxteTia.Controls.DragDrop
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Adorner that draws same copy of drag source uiElement, to highlight the drag source behind adorner layer.
    /// </summary>
    class DragSourceHighlightAdorner : DragDropAdorner
    {

        #region drawing fields 

        private static readonly Brush c_HighlightBrush;
        private static readonly double c_Opacity;
        /// <summary>
        /// Only Vertical is ever assigned, so the copies always stack top to bottom.
        /// </summary>
        private static readonly Orientation c_Orientation;

        static DragSourceHighlightAdorner()
        {
            c_HighlightBrush = new SolidColorBrush(Color.FromArgb((byte)(255 * c_Opacity), SystemColors.HighlightColor.R, SystemColors.HighlightColor.G, SystemColors.HighlightColor.B));
            c_HighlightBrush.Freeze();
            c_Opacity = 0.4;
            c_Orientation = Orientation.Vertical;
        }

        private UIElement[] visuals;
        private Point extraOffset;
        /// <summary>
        /// The drag start point, so that the offset is zero until the mouse moves.
        /// </summary>
        private double initX, initY;
        private double X, Y;

        #endregion

        /// <summary>
        /// The visibles array must have at least as many entries as contentPresenters, or the loop
        /// indexes past its end. With no presenters, extraOffset stays (0,0).
        /// </summary>
        public DragSourceHighlightAdorner(UIElement adornedElement, Point dragPoint, ContentPresenter[] contentPresenters, bool[] visibles)
            : base(adornedElement)
        {
            visuals = new UIElement[contentPresenters.Length];

            for (int i = 0; i < contentPresenters.Length; i++)
            {
                ContentPresenter contentPresenter = contentPresenters[i];
                if (i == 0)
                {
                    extraOffset = contentPresenter.TranslatePoint(new Point(0, 0), this.AdornedElement);
                }

                // Content and template are shared with the original presenter, so the copy renders
                // the same data.
                visuals[i] = new ContentPresenter()
                {
                    Visibility = visibles[i] ? Visibility.Visible : Visibility.Hidden,
                    Content = contentPresenter.Content,
                    ContentTemplate = contentPresenter.ContentTemplate,
                };
            }

            initX = dragPoint.X;
            initY = dragPoint.Y;
            X = 0;
            Y = 0;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size sz = new Size();

            // Infinite height lets each copy report its natural height along the stacking
            // direction.
            if (c_Orientation == Orientation.Vertical)
                availableSize.Height = double.PositiveInfinity;
            else
                availableSize.Width = double.PositiveInfinity;

            foreach (UIElement visual in visuals)
            {
                if (visual == null)
                    continue;

                visual.Measure(availableSize);

                // For example, copies of 100x20 and 80x30 give a desired size of 100x50: the
                // widest width and the summed heights.
                if (c_Orientation == Orientation.Vertical)
                {
                    sz.Width = Math.Max(sz.Width, visual.DesiredSize.Width);
                    sz.Height += visual.DesiredSize.Height;
                }
                else
                {
                    sz.Height = Math.Max(sz.Height, visual.DesiredSize.Height);
                    sz.Width += visual.DesiredSize.Width;
                }
            }

            return sz;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double dist = 0;
            foreach (UIElement visual in visuals)
            {
                if (visual == null)
                    continue;

                if (c_Orientation == Orientation.Vertical)
                {
                    // Each copy gets the full width and its own height, starting where the
                    // previous one ended.
                    visual.Arrange(new Rect(0, dist, finalSize.Width, visual.DesiredSize.Height));
                    dist += visual.DesiredSize.Height;
                }
                else
                {
                    visual.Arrange(new Rect(dist, 0, visual.DesiredSize.Width, finalSize.Height));
                    dist += visual.DesiredSize.Width;
                }
            }

            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return (visuals == null) ? 0 : visuals.Length;
            }
        }

        public void UpdatePosition(bool visible, Point mousePoint)
        {
            // Collapsed while the mouse is outside the target. Position is still recorded, but
            // Update runs only when visible.
            this.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            X = mousePoint.X;
            Y = mousePoint.Y;

            if (visible)
            {
                Update();
            }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            return new GeneralTransformGroup()
            {
                Children =
                {                 
                    base.GetDesiredTransform(transform),
                    new TranslateTransform(X - initX + extraOffset.X, Y - initY + extraOffset.Y),
                }
            };
        }
    }
}
