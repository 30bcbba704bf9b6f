/*
 * A save-point variant of HideGeomListImpl. It declares no members of its own and only forwards
 * both ids to that base.
 */
namespace VelteLix
{
    using System.Collections.Generic;

    public class SavePointHideGeomListImpl : HideGeomListImpl, SavePointHideGeomList, HideGeomList, ModelEntityList<HideGeom>, ModelEntity, PrimitiveModelEntity, IEnumerable<HideGeom>, System.Collections.IEnumerable, SelectionContainer
    {
        internal SavePointHideGeomListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }
    }
}
