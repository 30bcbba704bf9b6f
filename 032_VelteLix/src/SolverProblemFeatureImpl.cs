/*
 * Adds nothing to SolverFeatureImpl except the SolverProblemFeature interface and a constructor.
 */
using VelteLix.Engine;

namespace VelteLix
{
    public class SolverProblemFeatureImpl : SolverFeatureImpl, SolverProblemFeature
    {
        internal SolverProblemFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
    }
}
