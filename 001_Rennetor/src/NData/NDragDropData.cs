namespace Rennetor.NData
{
	/// <summary>
	/// Represents the data associated with a drag and drop operation.
	/// </summary>	
	public class NDragDropData {
		/// <summary>
		/// Gets/Sets the model data.
		/// </summary>
		public NModelData Data {
			get;
			set;
		}
	}
}
