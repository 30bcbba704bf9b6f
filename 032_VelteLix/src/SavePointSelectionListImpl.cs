/*
 * Inherits all selection-list behaviour and adds only an internal constructor that forwards the
 * IDs.
 */
namespace VelteLix
{
	public class SavePointSelectionListImpl : SelectionListImpl, SavePointSelectionList
	{

		internal SavePointSelectionListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}
    }
}
