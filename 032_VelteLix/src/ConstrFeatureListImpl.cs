/*
 * Fixes the generic list to ConstrFeature, so inherited create casts engine replies to it.
 */
using VelteLix;
using VelteLix.Engine;



namespace VelteLix
{
    public class ConstrFeatureListImpl : GenericModelEntityListImpl<ConstrFeature>, ConstrFeatureList
    {
        internal ConstrFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }
    }    
}
