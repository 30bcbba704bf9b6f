/*
 * Adds nothing to PrimitiveModelEntityImpl beyond an internal constructor.
 */
namespace VelteLix
{
    public class SavePointImpl : PrimitiveModelEntityImpl, SavePoint, PrimitiveModelEntity
    {
        internal SavePointImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
        {
        }
    }
}
