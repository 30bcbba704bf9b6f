// Stand-in for Xceed AvalonDock 2.x's DockingManager: a WPF control holding a layout (LayoutRoot) and
// one floating window control per floating window of the layout. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    public class DockingManager : Control
    {
        private LayoutRoot layout;
        private readonly Dictionary<LayoutFloatingWindow, LayoutFloatingWindowControl> floatingWindowControls =
            new Dictionary<LayoutFloatingWindow, LayoutFloatingWindowControl>();

        public DockingManager()
        {
            Layout = new LayoutRoot();
        }

        public LayoutRoot Layout
        {
            get { return layout; }
            set
            {
                if (layout != null)
                    layout.Manager = null;
                layout = value;
                floatingWindowControls.Clear();
                if (layout != null)
                    layout.Manager = this;
            }
        }

        /// <summary>The window showing an auto-hidden anchorable; none while nothing slides out.</summary>
        public LayoutAutoHideWindowControl AutoHideWindow { get; internal set; }

        /// <summary>A window control for each floating window of the layout.</summary>
        public IEnumerable<LayoutFloatingWindowControl> FloatingWindows
        {
            get
            {
                foreach (LayoutFloatingWindow model in layout.FloatingWindows.ToArray())
                {
                    LayoutFloatingWindowControl control;
                    if (!floatingWindowControls.TryGetValue(model, out control))
                    {
                        control = new LayoutFloatingWindowControl(model);
                        floatingWindowControls[model] = control;
                    }
                    yield return control;
                }
            }
        }
    }
}
