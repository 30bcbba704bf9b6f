/*
 * A save-point variant of HideGeomImpl that adds no members and passes its ids to the base.
 */
namespace VelteLix
{
    public class SavePointHideGeomImpl : HideGeomImpl, SavePointHideGeom, HideGeom, LocalSelection, Selection, AbstractSelection, ModelEntity, PrimitiveModelEntity
    {
        internal SavePointHideGeomImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }
    }
}
