/*
 * Lets each typed list create an entry from a tag with one engine call, casting the reply to the
 * list's element type T.
 */
using System;
using VelteLix;
using VelteLix.Engine;

namespace VelteLix
{
    public class GenericModelEntityListImpl<T> : ModelEntityListImpl<T>, GenericModelEntityList<T>
    {
        internal GenericModelEntityListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public T create(String tag)
        {
            return (T)APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag);
        }
    }
}
