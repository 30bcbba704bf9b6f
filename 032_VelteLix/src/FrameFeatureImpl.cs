/*
 * Reads and sets a frame feature's type, reference frame tag, sorder value and its coorddof and
 * coordexpr lists through APIEngine.RunMethod, with this object as the target. Each setting has a
 * reader that sends an empty argument array and one or more writers that return FrameFeature.
 * coorddof and coordexpr can be written whole, as a String[] flagged ARRAY, or one entry at a time
 * at an int position.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class FrameFeatureImpl : SelectionEntityImpl, FrameFeature
    {
        internal FrameFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public FrameFeature type(String type)
        {
            return (FrameFeature)APIEngine.RunMethod(this, "type", new object[] { CommandFlags.NONE, type });
        }
        public String type()
        {
            return (String)APIEngine.RunMethod(this, "type", new object[] {  });
        }
        public FrameFeature refframe(String frameTag)
        {
            return (FrameFeature)APIEngine.RunMethod(this, "refframe", new object[] { CommandFlags.NONE, frameTag });
        }
        public String refframe()
        {
            return (String)APIEngine.RunMethod(this, "refframe", new object[] {  });
        }
        public int sorder()
        {
            // This is an unboxing cast to int, so a null engine result throws
            // NullReferenceException and a boxed value of another numeric type throws
            // InvalidCastException.
            return (int)APIEngine.RunMethod(this, "sorder", new object[] {  });
        }
        public FrameFeature sorder(int order)
        {
            return (FrameFeature)APIEngine.RunMethod(this, "sorder", new object[] { CommandFlags.MULTIPLE, order });
        }
        public FrameFeature coorddof(String[] dofs)
        {
            return (FrameFeature)APIEngine.RunMethod(this, "coorddof", new object[] { CommandFlags.ARRAY, dofs });
        }
        public FrameFeature coorddof(int pos, String dof)
        {
            // The position comes first, flagged MULTIPLE, then the string, flagged NONE; for
            // example, coorddof(1, "u") sends { MULTIPLE, 1, NONE, "u" }.
            return (FrameFeature)APIEngine.RunMethod(this, "coorddof", new object[] { CommandFlags.MULTIPLE, pos, CommandFlags.NONE, dof });
        }
        public FrameFeature coordexpr(String[] dofs)
        {
            return (FrameFeature)APIEngine.RunMethod(this, "coordexpr", new object[] { CommandFlags.ARRAY, dofs });
        }
        public FrameFeature coordexpr(int pos, String expr)
        {
            return (FrameFeature)APIEngine.RunMethod(this, "coordexpr", new object[] { CommandFlags.MULTIPLE, pos, CommandFlags.NONE, expr });
        }
        public String[] coorddof()
        {
            return (String[])APIEngine.RunMethod(this, "coorddof", new object[] {  });
        }
        public String[] coordexpr()
        {
            return (String[])APIEngine.RunMethod(this, "coordexpr", new object[] {  });
        }
    }
}
