namespace Rennetor.NData
{
	/// <summary>
	/// Represents a tooltip in a method.
	/// </summary>	
	public class NCodeTooltip {
   		/// <summary>
		/// Constructor.
		/// </summary>
		public NCodeTooltip() {}

		/// <summary>
		/// Gets/Sets the tooltip.
		/// </summary>
		public string Tooltip {
			get;
			set;
		}
	}
}
