/*
 * Reuses SolverFeatureListImpl unchanged, adding only the SolverProblemFeatureList interface and a
 * constructor.
 */
using VelteLix.Engine;

namespace VelteLix
{
    public class SolverProblemFeatureListImpl : SolverFeatureListImpl, SolverProblemFeatureList
    {
        internal SolverProblemFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
    }
}
