/*
 * Creates features in this list by sending the tag and type, each tagged STRING, to the engine's
 * create call and casting the reply to BEMFeature.
 */
using System;
using VelteLix;
using VelteLix.Engine;



namespace VelteLix
{
    public class BEMFeatureListImpl : PropFeatureListImpl, BEMFeatureList
    {
        internal BEMFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public BEMFeature create(String tag, String type)
        {
            return (BEMFeature)APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, type);
        }
    }
}
