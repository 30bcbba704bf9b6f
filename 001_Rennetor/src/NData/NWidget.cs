namespace Rennetor.NData
{
	/// <summary>
	/// Superclass for all widget descriptions.
	/// </summary>	
	public class NWidget {
		public static readonly int NORMAL_FONT = 0x0;
		public static readonly int BOLD_FONT = 0x1;
		public static readonly int ITALIC_FONT = 0x2;
		public static readonly int MONOSPACE_FONT = 0x4;
	
		/// <summary>
		/// Gets/Sets the widget tag.
		/// </summary>
		public string Tag {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the path tag.
		/// </summary>
		public string PathTag {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the style tag.
		/// </summary>
		public string StyleTag {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets whether the widget is enabled.
		/// </summary>
		public bool IsEnabled {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets whether the widget is visible.
		/// </summary>
		public bool IsVisible {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the tooltip.
		/// </summary>
		public string ToolTip {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the foreground color.
		/// </summary>
		public NColor Foreground {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the background color.
		/// </summary>
		public NColor Background {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the font style.
		/// </summary>
		public NFont Font {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the layout information.
		/// </summary>
		public NLayoutInfo LayoutInfo {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the fixed layout information.
		/// </summary>
		public NFixedLayoutInfo FixedLayoutInfo {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether a context menu is available.
		/// </summary>
		public bool HasContextMenu {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets keyboard accelerators.
		/// </summary>
		public int[] Keys {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets consumed keyboard accelerators.
		/// </summary>
		public int[] ConsumedKeys {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the mouse events.
		/// </summary>
		public string[] MouseEvents {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether the widget has a focus listener or not.
		/// </summary>
		public bool HasFocusListeners {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the target GUI type.
		/// </summary>
		public string TargetGuiTypeStr {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the blocking method.
		/// </summary>
		public string BlockingMethodStr {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether to show checkboxes (or not or if only selected ones are to be checked. Corresponds to the SHOW_CHECKBOX_SELECT variable).
		/// </summary>
		public int ShowCheckSelect  {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether to try to make the widget have exactly the reported size.
		/// </summary>
		public bool TryForceExactSizing  {
			get;
			set;
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public NWidget()
		{
			IsEnabled = true;
			IsVisible = true;
		}
		
		public bool IsTargetGUI() {
			return global::Communication.NData.TargetGuiType.IsTargetGuiType(TargetGuiTypeStr);
		}
	}
}
