/*
 * Gives a model entity access to its CapeOpen features: the whole list, one feature by tag, or a
 * new feature made from a tag and operation. Each is fetched by one engine call and cast to the
 * expected interface.
 */
using System;
using VelteLix;
using VelteLix.Engine;

namespace VelteLix
{
    public class CapeOpenImpl : ModelEntityImpl, CapeOpen
    {
        internal CapeOpenImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public CapeOpenFeatureList feature()
        {
            return (CapeOpenFeatureList)APIEngine.RunMethod(this, "feature");
        }

        public CapeOpenFeature feature(String tag)
        {
            return (CapeOpenFeature)APIEngine.RunMethod(this, "feature", PrimitiveDataTypeSerializer.STRING, tag);
        }

        public CapeOpenFeature create(String tag, String oper)
        {
            return (CapeOpenFeature)APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper);
        }
    }
}
