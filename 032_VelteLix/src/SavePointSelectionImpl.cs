/*
 * Inherits all selection-feature behaviour and adds only an internal constructor that forwards the
 * IDs.
 */
namespace VelteLix
{
	public class SavePointSelectionImpl : SelectionFeatureImpl, SavePointSelection
	{

		internal SavePointSelectionImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}
    }
}
