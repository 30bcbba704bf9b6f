/*
 * Creates a FrameFeature in the list by sending the tag and type, each after CommandFlags.NONE, to
 * the engine's create command and casting the result.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class FrameFeatureListImpl : ModelEntityListImpl<FrameFeature>, FrameFeatureList
    {
        internal FrameFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public FrameFeature create(String tag, String type)
        {
            return (FrameFeature)APIEngine.RunMethod(this, "create", new object[] { CommandFlags.NONE, tag, CommandFlags.NONE, type });
        }
    }
}
