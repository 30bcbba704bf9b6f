/*
 * Creates CapeOpen features in a list. Its create hides the inherited one and sends the same
 * engine request, but casts the reply to CapeOpenFeature.
 */
using System;
using VelteLix;
using VelteLix.Engine;

namespace VelteLix
{
    public class CapeOpenFeatureListImpl : FunctionFeatureListImpl, CapeOpenFeatureList
    {
        internal CapeOpenFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public new CapeOpenFeature create(String tag, String oper)
        {
            return (CapeOpenFeature)APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper);
        }
    }
}
