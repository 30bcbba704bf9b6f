namespace VelteLix
{

	/// <summary>
	/// Declares a study feature with a type, a mesh choice per geom and mglevel lookups. It also
	/// has per-physics activation and discretization, each as a getter paired with a setter that
	/// returns StudyFeature.
	/// </summary>
	public interface StudyFeature : PropFeature, SelectionEntity, StudyContainer
	{
	  string type();
	  string mesh(string geom);
	  StudyFeature mesh(string geom, string mesh);

	  MultigridLevelList mglevel();
	  MultigridLevel mglevel(string level);

	  StudyFeature activate(string physics, bool state);
	  bool activate(string physics);

	  StudyFeature discretization(string physics, string disc);
	  string discretization(string physics);
	}
}
