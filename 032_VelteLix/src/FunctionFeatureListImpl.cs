using System;
using VelteLix;
using VelteLix.Engine;

namespace VelteLix
{
    public class FunctionFeatureListImpl : PropFeatureListImpl, FunctionFeatureList
    {
        internal FunctionFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public FunctionFeature create(String tag, String oper)
        {
            return (FunctionFeature)APIEngine.RunMethod(this, "create", 0, tag, 0, oper);
        }

        public void move(String tag, int newPosition)
        {
            APIEngine.RunMethod(this, "move", 0, tag, 5, newPosition);
        }
    }
}
