/*
 * Fixes the generic list to CoeffFeature, so inherited create casts replies to it.
 */
using VelteLix;
using VelteLix.Engine;



namespace VelteLix
{
    public class CoeffFeatureListImpl : GenericModelEntityListImpl<CoeffFeature>, CoeffFeatureList
    {
        internal CoeffFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }
    }    
}
