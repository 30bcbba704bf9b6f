/*
 * A typed list of SavePointGeom entries. Enumeration and lookup come from
 * GenericModelEntityListImpl, and this class only forwards its ids.
 */
namespace VelteLix
{
    using System.Collections.Generic;

    public class SavePointGeomListImpl : GenericModelEntityListImpl<SavePointGeom>, SavePointGeomList, GenericModelEntityList<SavePointGeom>, ModelEntityList<SavePointGeom>, ModelEntity, PrimitiveModelEntity, IEnumerable<SavePointGeom>, System.Collections.IEnumerable
    {
        internal SavePointGeomListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }
    }
}
