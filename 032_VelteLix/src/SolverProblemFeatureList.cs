/*
 * An empty SolverFeatureList subtype with a type name of its own.
 */
namespace VelteLix {
	public interface SolverProblemFeatureList : SolverFeatureList {
	}
}
