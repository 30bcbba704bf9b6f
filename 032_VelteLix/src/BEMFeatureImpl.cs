/*
 * Wraps a feature held by the engine so that asking for a named selection becomes one engine call,
 * with the reply cast to LocalSelection.
 */
using System;
using VelteLix;
using VelteLix.Engine;

namespace VelteLix
{
    public class BEMFeatureImpl : PropFeatureImpl, BEMFeature
    {
        internal BEMFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public LocalSelection selection(String name)
        {
            return (LocalSelection)APIEngine.RunMethod(this, "selection", PrimitiveDataTypeSerializer.STRING, name);
        }
    }
}
