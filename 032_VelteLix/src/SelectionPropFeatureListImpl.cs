/*
 * Adds no members of its own; the internal constructor passes both IDs unchanged to the
 * PropFeatureListImpl base.
 */
namespace VelteLix
{
	public class SelectionPropFeatureListImpl : PropFeatureListImpl, SelectionPropFeatureList
	{

		internal SelectionPropFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}
    }
}
