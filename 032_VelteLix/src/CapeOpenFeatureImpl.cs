/*
 * Adds child-feature access, persistence storing and creation to a function feature. Each method
 * sends its operation name and STRING-tagged arguments to the engine and casts the reply.
 */
using System;
using VelteLix;
using VelteLix.Engine;

namespace VelteLix
{
    public class CapeOpenFeatureImpl : FunctionFeatureImpl, CapeOpenFeature
    {
        internal CapeOpenFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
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

        public CapeOpenFeature storePersistenceData()
        {
            return (CapeOpenFeature)APIEngine.RunMethod(this, "storePersistenceData");
        }

        /// <summary>
        /// Hides the inherited create but sends the same engine request, differing only in
        /// returning CapeOpenFeature. A call through a FunctionFeatureImpl reference runs the base
        /// version.
        /// </summary>
        public new CapeOpenFeature create(String tag, String oper)
        {
            return (CapeOpenFeature)APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper);
        }
    }
}
