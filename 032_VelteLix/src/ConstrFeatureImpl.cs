/*
 * Adds selection access to a parameter entity. Without a name the engine call carries no
 * arguments; with one, the name goes out tagged STRING. Both cast the reply to XDLocalSelection.
 */
using System;
using VelteLix;
using VelteLix.Engine;



namespace VelteLix
{
    public class ConstrFeatureImpl : ParameterEntityImpl, ConstrFeature
    {
        internal ConstrFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public XDLocalSelection selection()
        {
            return (XDLocalSelection)APIEngine.RunMethod(this, "selection");
        }

        public XDLocalSelection selection(String name)
        {
            return (XDLocalSelection)APIEngine.RunMethod(this, "selection", PrimitiveDataTypeSerializer.STRING, name);
        }

    }


}
