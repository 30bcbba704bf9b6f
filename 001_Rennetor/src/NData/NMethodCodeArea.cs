using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents code area.
	/// </summary>	
	public class NMethodCodeArea : NWidget {

		/// <summary>
		/// Gets/Sets the method state.
		/// </summary>
		public NMethodState MethodState {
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
		/// Gets/Sets whether setting breakpoints is allowed.
		/// </summary>
		public bool BreakpointsEnabled {
			get;
			set;
		}

		public bool AutocompleteBrackets {
			get;
			set;
		}

		/// <summary>
		/// Getsets the code folding ranges.
		/// </summary>
		public List<NCodeFoldingRange> FoldingRanges {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether code folding is enabled.
		/// </summary>
		public bool CodeFoldingEnabled {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the application methods.
		/// </summary>
		public List<string> ApplicationMethods {
			get;
			set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NMethodCodeArea() {
			Errors = new List<string[]>();
			FoldingRanges = new List<NCodeFoldingRange>();
			ApplicationMethods = new List<string>();
		}
	}
}
