/*
 * Binds the CoeffFeature interface to inherited parameter-entity engine calls, adding no members.
 */
using VelteLix;
using VelteLix.Engine;



namespace VelteLix
{
    public class CoeffFeatureImpl : ParameterEntityImpl, CoeffFeature
    {
        internal CoeffFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

    }
}
