/*
 * Creates a Frame in the list by sending the tag and geom, each after CommandFlags.NONE, to the
 * engine's create command and casting the result to Frame.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class FrameListImpl : ModelEntityListImpl<Frame>, FrameList
    {
        internal FrameListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public Frame create(String tag, String geom)
        {
            return (Frame)APIEngine.RunMethod(this, "create", new object[] { CommandFlags.NONE, tag, CommandFlags.NONE, geom });
        }
    }
}
