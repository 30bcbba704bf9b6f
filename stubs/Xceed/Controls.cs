// Stand-in for Xceed AvalonDock 2.x's controls (Xceed.Wpf.AvalonDock.Controls): the window of a
// floating layout window, the auto-hide window and the item a document tab's commands get.
using System;
using System.Windows;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    public class LayoutFloatingWindowControl : Window
    {
        public LayoutFloatingWindowControl(ILayoutElement model)
        {
            Model = model;
        }

        public ILayoutElement Model { get; private set; }
    }

    public class LayoutAutoHideWindowControl : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class LayoutDocumentItem
    {
        public LayoutDocumentItem(LayoutContent layoutElement)
        {
            LayoutElement = layoutElement;
        }

        public LayoutContent LayoutElement { get; private set; }
    }
}
