/*
 * Adds one query to ModelEntityImpl, fetching the entity's selection through APIEngine.RunMethod
 * and casting it to LocalSelection.
 */
using VelteLix.Engine;

namespace VelteLix
{
    public class SelectionEntityImpl : ModelEntityImpl, SelectionEntity
    {
        internal SelectionEntityImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

        public LocalSelection selection()
        {
            LocalSelection result=(LocalSelection) APIEngine.RunMethod(this, "selection");
            return result;
        }
    }
}
