/*
 * A typed list of SavePointData entries. All list behaviour comes from GenericModelEntityListImpl;
 * this class only passes its ids to that base.
 */
namespace VelteLix
{
    using System.Collections.Generic;

    public class SavePointDataListImpl : GenericModelEntityListImpl<SavePointData>, SavePointDataList, GenericModelEntityList<SavePointData>, ModelEntityList<SavePointData>, ModelEntity, PrimitiveModelEntity, IEnumerable<SavePointData>, System.Collections.IEnumerable
    {
        internal SavePointDataListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }
    }
}
