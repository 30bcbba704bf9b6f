namespace Rennetor.NData
{
	/// <summary>
	/// Superclass for all perspective containers.
	/// </summary>	
	public abstract class NAbstractPerspectiveObjectGroup : NPerspectiveObject {
		
		/// <summary>
		/// Gets/Sets the relative size.
		/// </summary>
		public double RelativeSize {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the absolute size.
		/// </summary>
		public double AbsoluteSize {
			get;
			set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		protected NAbstractPerspectiveObjectGroup() {
		}
	}
}
