/*
 * Adds no members, so all list behaviour comes from GenericModelEntityListImpl<FileResource>.
 */
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class FileResourceListImpl : GenericModelEntityListImpl<FileResource>, FileResourceList
    {
        internal FileResourceListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
    }
}
