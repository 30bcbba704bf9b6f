/*
 * Creates and reorders Expr entries in a list by name-based calls to APIEngine.RunMethod.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class ExprListImpl : GenericModelEntityListImpl<Expr>, ExprList
    {
        internal ExprListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public Expr create(String tag, String geom)
        {
            return (Expr)APIEngine.RunMethod(this, "create", new object[] { CommandFlags.NONE, tag, CommandFlags.NONE, geom });
        }
        public void move(String tag, int newPosition)
        {
            // newPosition goes with CommandFlags.MULTIPLE and the tag with NONE, and each flag
            // sits just before its value in the argument array.
            APIEngine.RunMethod(this, "move", new object[] { CommandFlags.NONE, tag, CommandFlags.MULTIPLE, newPosition });
        }
    }
}
