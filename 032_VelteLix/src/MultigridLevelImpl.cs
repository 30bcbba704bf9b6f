/*
 * Sets and reads a multigrid level's mesh and discretization per geometry or physics through
 * APIEngine.RunMethod. One-argument overloads read a string value, and two-argument overloads
 * write one and return the level as MultigridLevel.
 */
using VelteLix.Engine;


namespace VelteLix
{
	/// <summary>
	/// Multigrid level.
	/// </summary>
	public class MultigridLevelImpl : PropFeatureImpl, MultigridLevel {

		#region Constructors

		internal MultigridLevelImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

		#endregion

		#region Methods

		/// <summary>
		/// With only the geometry name this reads the mesh; adding a mesh name turns the same
		/// "mesh" call into a setter.
		/// </summary>
		public string mesh(string geom) {
			return (string) APIEngine.RunMethod(this, "mesh", PrimitiveDataTypeSerializer.STRING, geom);
		}

		public MultigridLevel mesh(string geom, string mesh) {
			return (MultigridLevel) APIEngine.RunMethod(this, "mesh", PrimitiveDataTypeSerializer.STRING, geom, PrimitiveDataTypeSerializer.STRING, mesh);
		}

		public MultigridLevel discretization(string physics, string disc) {
			return (MultigridLevel) APIEngine.RunMethod(this, "discretization", PrimitiveDataTypeSerializer.STRING, physics, PrimitiveDataTypeSerializer.STRING, disc);
		}

		public string discretization(string physics) {
			return (string) APIEngine.RunMethod(this, "discretization", PrimitiveDataTypeSerializer.STRING, physics);
		}

		#endregion
	}
}
