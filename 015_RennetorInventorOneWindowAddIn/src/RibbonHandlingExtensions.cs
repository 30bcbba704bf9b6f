/*
 * Adds an extension method that reports whether a ribbon tab has any panel whose InternalName
 * exactly equals the given name, found by a linear LINQ scan over the tab's panels.
 */
using Rennetor.FendaTix.AddIn;
using Rennetor.InventorOneWindowAddIn.FileHandling;
using Rennetor.InventorOneWindowAddIn.Graphics;
using Inventor;
using System.Linq;
using System.Windows.Forms;

namespace Rennetor.InventorOneWindowAddIn
{
    public static class RibbonHandlingExtensions
    {
        public static bool ContainsRibbonPanel(this RibbonTab ribbonTab, string ribbonPanelInternalName)
        {
            return ribbonTab.RibbonPanels.Cast<RibbonPanel>().Any(ribbonPanel => ribbonPanel.InternalName == ribbonPanelInternalName);
        }
    }
}
