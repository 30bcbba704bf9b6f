/*
 * Combines the PropFeatureList and IListMove contracts with a factory for SolverFeature items.
 */
namespace VelteLix
{

	public interface SolverFeatureList : PropFeatureList, IListMove
	{
	  /// <summary>
	  /// Implementations build a SolverFeature from the given tag and type.
	  /// </summary>
	  SolverFeature create(string tag, string type);
	}
}
