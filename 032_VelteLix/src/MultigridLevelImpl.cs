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

		public string mesh(string geom) {
			return (string) APIEngine.RunMethod(this, "mesh", 0, geom);
		}

		public MultigridLevel mesh(string geom, string mesh) {
			return (MultigridLevel) APIEngine.RunMethod(this, "mesh", 0, geom, 0, mesh);
		}

		public MultigridLevel discretization(string physics, string disc) {
			return (MultigridLevel) APIEngine.RunMethod(this, "discretization", 0, physics, 0, disc);
		}

		public string discretization(string physics) {
			return (string) APIEngine.RunMethod(this, "discretization", 0, physics);
		}

		#endregion
	}
}
