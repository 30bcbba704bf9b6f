namespace Rennetor.NData
{
	/// <summary>
	/// Represents the current state for a method code area.
	/// </summary>	
	public class NMethodState {
	
		/// <summary>
		/// Gets/Sets the the code position where text display starts.
		/// </summary>
		public int DisplayStart {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the the code position where text display ends.
		/// </summary>
		public int DisplayEnd {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the selection start.
		/// </summary>
		public int SelectionStart {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the selection end.
		/// </summary>
		public int SelectionEnd {
			get;
			set;
		}
        
		/// <summary>
		/// Gets/Sets the method code.
		/// </summary>
        public string Code {
			get;
			set;
		}
       
		/// <summary>
		/// Gets/Sets whether the code is being recorded.
		/// </summary>
        public bool IsRecordingCode {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the list of breakpoints.
		/// </summary>
		public int[] Breakpoints {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether to show all code.
		/// </summary>
		public bool ShowAllCode {
			get;
			set;
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public NMethodState() {
			Breakpoints = new int[]{};
		}
    }
}
