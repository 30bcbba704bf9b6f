namespace Rennetor.NData
{
	/// <summary>
	/// Layout information for widgets in fixed panels.
	/// </summary>	
	public class NFixedLayoutInfo : NWidget {
		/// <summary>
		/// Gets/Sets the X position.
		/// </summary>
		public int X {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the Y Position.
		/// </summary>
		public int Y {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the z-index.
		/// </summary>
		public int ZIndex {
			get;
			set;
		}
	}
}
