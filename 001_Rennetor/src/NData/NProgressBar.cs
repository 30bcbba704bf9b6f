namespace Rennetor.NData
{
	/// <summary>
	/// Represents a progress bar.
	/// </summary>	
	public class NProgressBar : NWidget {

		/// <summary>
		/// Gets/Sets the orientation.
		/// </summary>
		public string Orientation {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the progress bar value. 
		/// </summary>
		public int Value {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the progress bar width.
		/// </summary>
		public int Width {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the progress bar level.
		/// </summary>
		public int CsProgressLevel {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the progress bar label tag.
		/// </summary>
		public string CsProgressLabelTag {
			get;
			set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NProgressBar() {
			Width = -1;
			CsProgressLevel = -1;
		}
	}
}
