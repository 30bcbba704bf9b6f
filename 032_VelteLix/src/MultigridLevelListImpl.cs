/*
 * Creates and reorders multigrid levels through APIEngine.RunMethod, inheriting the rest from
 * PropFeatureListImpl.
 */
using VelteLix.Engine;

namespace VelteLix
{
	public class MultigridLevelListImpl : PropFeatureListImpl, MultigridLevelList 
	{
	
		#region Constructors

		internal MultigridLevelListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}

		#endregion

		#region Methods

		public MultigridLevel create(string tag) {
			return (MultigridLevel) APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag);
		}

		/// <summary>
		/// Sends the tag as STRING and the position as INT, in that order, and discards the result.
		/// </summary>
		public void move(string tag, int newPosition) {
			APIEngine.RunMethod(this, "move", PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, newPosition);
		}

		#endregion
	}
}
