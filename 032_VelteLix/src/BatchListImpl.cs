/*
 * Exposes a list of batch features. Each operation (create, remove, the feature list, the tags,
 * the size, or a lookup by tag) is one engine call on this object with STRING-tagged arguments and
 * a cast reply.
 */
using System;
using VelteLix;
using VelteLix.Engine;

namespace VelteLix
{
    public class BatchListImpl : ModelEntityImpl, BatchList
    {
        internal BatchListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }

        public BatchFeature create(String tag, String type)
        {
            return (BatchFeature)APIEngine.RunMethod(this, "create", PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, type);
        }

        public void remove(String tag)
        {
            APIEngine.RunMethod(this, "remove", PrimitiveDataTypeSerializer.STRING, tag);
        }

        public BatchFeatureList feature()
        {
            return (BatchFeatureList)APIEngine.RunMethod(this, "feature");
        }

        public String[] tags()
        {
            return (String[])APIEngine.RunMethod(this, "tags");
        }

        /// <summary>
        /// The reply is unboxed to int, so a reply that is not a boxed int, such as a long or null,
        /// throws at the cast.
        /// </summary>
        public int size()
        {
            return (int)APIEngine.RunMethod(this, "size");
        }

        public BatchFeature get(String tag)
        {
            return (BatchFeature)APIEngine.RunMethod(this, "get", PrimitiveDataTypeSerializer.STRING, tag);
        }
    }
}
