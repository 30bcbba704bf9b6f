/*
 * Creates and reorders function features in a list; both methods forward their arguments, each
 * with a serializer tag, to one engine call.
 */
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
            return (FunctionFeature)APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper);
        }

        /// <summary>
        /// Sends the tag and then the position, tagged STRING and INT; any reply is dropped.
        /// </summary>
        public void move(String tag, int newPosition)
        {
            APIEngine.RunMethod(this, "move", PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, newPosition);
        }
    }
}
