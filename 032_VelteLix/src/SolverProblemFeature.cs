/*
 * Declares no members beyond those that SolverFeature provides.
 */
namespace VelteLix {
	public interface SolverProblemFeature : SolverFeature {
	}
}
