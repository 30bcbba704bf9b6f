/*
 * Adds no members of its own; the internal constructor passes both IDs unchanged to the
 * PropFeatureImpl base.
 */
namespace VelteLix
{
	public class SelectionPropFeatureImpl : PropFeatureImpl, SelectionPropFeature
	{

		internal SelectionPropFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}
    }
}
