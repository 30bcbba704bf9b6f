/*
 * A view list that inherits all list behaviour and only forwards its two IDs.
 */
namespace VelteLix
{
	public class SavePointViewListImpl : ViewListImpl, SavePointViewList
	{

		internal SavePointViewListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}
    }
}
