using System.Windows.Controls.Ribbon;

namespace IxteTia.Controls
{
    /// <summary>
    /// A ribbon tab made from a server menu; IsContextualTab marks the tabs of a contextual tab group.
    /// </summary>
    public class CsRibbonTab : RibbonTab
    {
        public bool IsContextualTab { get; set; }
    }
}
