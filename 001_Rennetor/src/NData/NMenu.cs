/*
 * Menu settings on top of NMenuItemContainer. The base constructor first creates the empty Items
 * list and the DEFAULT Context. This one then makes the menu enabled, visible, not a gallery, with
 * HasBlockingGet set and a LARGE preferred size, the same size default NAction uses.
 */
namespace Rennetor.NData
{
    public class NMenu : NMenuItemContainer
    {
        public NMenu()
        {
            IsEnabled = true;
            IsVisible = true;
            IsGallery = false;
            HasBlockingGet = true;
            PreferredSize = "LARGE";
        }
        
        public string Text { get; set; }

        public NIcon Icon { get; set; }

        public string ContextualTab { get; set; }

        public string ContextualTabText { get; set; }
		
        public bool IsEnabled { get; set; }

        public bool IsVisible { get; set; }

        public bool IsGallery { get; set; }

	    public string ColorGroup { get; set; }
	    public bool ShowAsExpressionTree { get; set; }
	    public bool DefaultExpandedInTree { get; set; }
        public bool HasBlockingGet { get; set; }
        public string PreferredSize { get; set; }
    }
    
}
