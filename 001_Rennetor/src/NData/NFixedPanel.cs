namespace Rennetor.NData
{
	/// <summary>
	/// Represents fixed panels.
	/// </summary>	
	public class NFixedPanel : NAbstractContainer {
		/// <summary>
		/// Gets/Sets the panel title.
		/// </summary>
		public string Title {
			get;
			set;
		} 

		/// <summary>
		/// Gets/Sets the panel height.
		/// </summary>
		public int Height {
			get;
			set;
		} 

		/// <summary>
		/// Gets/Sets the panel width.
		/// </summary>
		public int Width {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether the panel is horizontally scrollable.
		/// </summary>
		public bool HorizontallyScrollable {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets whether the panel is vertically scrollable.
		/// </summary>
		public bool VerticallyScrollable {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets left margin.
		/// </summary>
		public int MarginLeft  {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets top margin.
		/// </summary>
		public int MarginTop  {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets right margin.
		/// </summary>
		public int MarginRight  {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets bottom margin.
		/// </summary>
		public int MarginBottom  {
			get;
			set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NFixedPanel() {
			HorizontallyScrollable = false;
			VerticallyScrollable = false;
			Height = -1;
			Width = -1;
			MarginBottom = 0;
			MarginLeft = 0;
			MarginTop = 0;
			MarginRight = 0;
		}
	}
}
