/*
 * Reads and sets a field entity's shape list, field name and type through APIEngine.RunMethod. The
 * overload without arguments reads, and the one with an argument writes and returns Field. geom
 * has only a reader.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class FieldImpl : ModelEntityImpl, Field
    {
        internal FieldImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public Field shape(String[] shlist)
        {
            // The whole array goes as one value after CommandFlags.ARRAY, not element by element,
            // so a three-name array still makes a two-item argument list.
            return (Field)APIEngine.RunMethod(this, "shape", new object[] { CommandFlags.ARRAY, shlist });
        }
        public String[] shape()
        {
            return (String[])APIEngine.RunMethod(this, "shape", new object[] {  });
        }
        public String field()
        {
            return (String)APIEngine.RunMethod(this, "field", new object[] {  });
        }
        public Field field(String fname)
        {
            return (Field)APIEngine.RunMethod(this, "field", new object[] { CommandFlags.NONE, fname });
        }
        public String geom()
        {
            return (String)APIEngine.RunMethod(this, "geom", new object[] {  });
        }
        public String type()
        {
            return (String)APIEngine.RunMethod(this, "type", new object[] {  });
        }
        public Field type(String type)
        {
            return (Field)APIEngine.RunMethod(this, "type", new object[] { CommandFlags.NONE, type });
        }
    }
}
