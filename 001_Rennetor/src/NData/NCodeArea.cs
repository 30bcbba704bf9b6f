using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents code area.
	/// </summary>	
	public class NCodeArea : NWidget {

		/// <summary>
		/// Gets/Sets the text.
		/// </summary>
		public string Text {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the height.
		/// </summary>
		public int Height {
			get;
			set;
		}

        /// <summary>
		/// Gets/Sets whether is editable.
		/// </summary>
		public bool Editable {
			get;
			set;
		}
        
		/// <summary>
		/// Gets the errors.
		/// </summary>
        public List<string[]> Errors {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the tab width.
		/// </summary>
		public int TabWidth {
			get;
			set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NCodeArea() {
			Errors = new List<string[]>();
		}
	}
}
