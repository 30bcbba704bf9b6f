/*
 * Creates a Field in the list by sending the tag and field name to the engine's create command,
 * each after CommandFlags.NONE.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class FieldListImpl : ModelEntityListImpl<Field>, FieldList
    {
        internal FieldListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public Field create(String tag, String fieldname)
        {
            return (Field)APIEngine.RunMethod(this, "create", new object[] { CommandFlags.NONE, tag, CommandFlags.NONE, fieldname });
        }
    }
}
