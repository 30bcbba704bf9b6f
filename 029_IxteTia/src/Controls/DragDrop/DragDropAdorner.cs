using System.Windows;
using System.Windows.Documents;

namespace IxteTia.Controls.DragDrop
{
    /// <summary>
    /// An adorner that puts itself on the adorner layer of its element while a drag and drop
    /// operation runs, and takes itself off again with Remove.
    /// </summary>
    public abstract class DragDropAdorner : Adorner
    {
        private AdornerLayer adornerLayer;

        protected DragDropAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
            adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            if (adornerLayer != null)
            {
                adornerLayer.Add(this);
            }
        }

        /// <summary>
        /// Redraws the adorner and moves it to its new place.
        /// </summary>
        public void Update()
        {
            if (adornerLayer != null)
            {
                adornerLayer.Update(AdornedElement);
            }
            InvalidateVisual();
        }

        public void Remove()
        {
            if (adornerLayer != null)
            {
                adornerLayer.Remove(this);
                adornerLayer = null;
            }
        }
    }
}
