using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents a delta list for list boxes. Used when a list box needs to send its content to the client, usually because it has changed.
	/// </summary>	
	public class NListBoxDelta {
		/// <summary>
		/// Gets/Sets whether the list contains all items.
		/// </summary>
		public bool AllItems {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the indices to remove from the list.
		/// </summary>
		public int[] Removed {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the indices to add to the list.
		/// </summary>
		public int[] Added {
			get;
			set;
		}

		/// <summary>
		/// Gets the values to add to the list in increasing value order.
		/// </summary> 
		public List<string> AddedValues {
			get;
			private set;
		}

		/// <summary>
		/// Gets the description associated with the values to be added to the list in increasing value order. 
		/// </summary> 
		public List<string> AddedDescrs {
			get;
			private set;
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public NListBoxDelta() {
			AddedValues = new List<string>();
			AddedDescrs = new List<string>();
		}
	}
}
