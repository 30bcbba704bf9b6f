/*
 * A view type that adds nothing beyond passing its two IDs on to ViewImpl.
 */
namespace VelteLix
{
	public class SavePointViewImpl : ViewImpl, SavePointView
	{

		internal SavePointViewImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}
    }
}
