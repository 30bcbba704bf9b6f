/*
 * Draws an NPaintPanel on a canvas through painters, one made by PainterFactory for each
 * paintable. It redraws whenever the size changes or Repaint is called, and painters can be looked
 * up by their paintable's tag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using IxteTia.Util;
using Rennetor.NData;
using Util = IxteTia.Util;
using IxteTia;

namespace IxteTia.Controls
{
    /// <summary>
    /// Interaction logic for PaintPanel.xaml
    /// </summary>
    public partial class PaintPanel : UserControl
    {        
        /// <summary>
        /// Kept in the order of the panel's paintables, which is the drawing order.
        /// </summary>
        private List<Painter> painters = new List<Painter>();

        public PaintPanel(NPaintPanel nPaintPanel)
        {
            InitializeComponent();
            UpdatePainters(nPaintPanel);
            this.SizeChanged += PaintPanel_SizeChanged;

        }

        private void UpdatePainters(NPaintPanel nPaintPanel)
        {
            painters.Clear();
            foreach (NPaintable paintable in nPaintPanel.Paintables)
            {
                painters.Add(PainterFactory.Create(paintable));                
            }
        }
     
        public void Repaint() 
        {
            // Skips drawing until the control is initialized.
            if (this.IsInitialized) DrawPanel();
        }

        /// <summary>
        /// True when any painter has this paintable tag.
        /// </summary>
        public bool HasPainter(String tag)
        {
            foreach (Painter painter in painters)
            {
                if (painter.PaintableTag.Equals(tag))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// First painter with this tag, or null when none matches.
        /// </summary>
        public Painter GetPainter(String tag)
        {
            foreach (Painter painter in painters)
            {
                if (painter.PaintableTag.Equals(tag))
                {
                    return painter;
                }
            }
            return null;
        }


        void PaintPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DrawPanel();
        }

        /// <summary>
        /// Rebuilds the canvas from scratch each time, drawing the visible painters in list order.
        /// </summary>
        private void DrawPanel()
        {
            histogramCanvas.Children.Clear();
            foreach (Painter painter in painters)
            {
                if (painter.IsVisible)
                {
                    // A clipping painter sets the whole control's Clip to its rectangle. A later
                    // clipping painter replaces it, and the clip remains on later redraws.
                    if (painter.IsClip)
                    {
                        RectangleGeometry rg = new RectangleGeometry();
                        rg.Rect = new Rect(painter.XRel, painter.YRel, painter.Width, painter.Height);
                        this.Clip = rg;
                    }
                    painter.Draw(histogramCanvas);
                }               
            }    
        }
    }
}
