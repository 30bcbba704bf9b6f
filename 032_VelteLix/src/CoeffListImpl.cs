/*
 * Creates coefficients in a list from a tag and either an array of fields or a single field. The
 * two requests differ only in the tag sent with the second argument, STRINGARRAY or STRING.
 */
using System;
using VelteLix;
using VelteLix.Engine;

namespace VelteLix
{
    public class CoeffListImpl : ModelEntityListImpl<Coeff>, CoeffList
    {
        internal CoeffListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public Coeff create(String tag, String[] fields)
        {
            return (Coeff)APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRINGARRAY, fields);
        }

        public Coeff create(String tag, String field)
        {
            return (Coeff)APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, field);
        }
    }
}
