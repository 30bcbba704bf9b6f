/*
 * Creates and moves entries in an ExtraDimList by calling APIEngine.RunMethod with this list as
 * the target. create casts its result to ExtraDimFeature, while move discards the result and flags
 * the int position with CommandFlags.MULTIPLE.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class ExtraDimListImpl : PropFeatureListImpl, ExtraDimList
    {
        internal ExtraDimListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public ExtraDimFeature create(String tag, String oper)
        {
            return (ExtraDimFeature)APIEngine.RunMethod(this, "create", new object[] { CommandFlags.NONE, tag, CommandFlags.NONE, oper });
        }
        public void move(String tag, int newPosition)
        {
            APIEngine.RunMethod(this, "move", new object[] { CommandFlags.NONE, tag, CommandFlags.MULTIPLE, newPosition });
        }
    }
}
